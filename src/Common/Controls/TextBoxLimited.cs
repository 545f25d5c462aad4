using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace EtiqPro.Common.Controls
{
    /// <summary>
    /// Textbox limitée au carracteres valides  
    /// A-Z_
    /// </summary>
    public class TextBoxLimited : TextBox
    {
        public TextBoxLimited()
        {
            TextChanged += OnTextChanged;
            KeyDown += OnKeyDown;
        }

        /// <summary>
        /// The new keyword hides TextBox.Text, so this setter only runs through a TextBoxLimited
        /// reference. Bindings and TextBox references rely on OnTextChanged for filtering.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = LeaveOnlyAutorisedCaracters(value);
            }
        }

        private bool IsAutorisedKey(Key inKey)
        {
            // The underscore is on a digit or an Oem key, which one depends on the layout:
            // those keys pass, and OnTextChanged removes any other character they type.
            if ((inKey >= Key.A && inKey <= Key.Z) || (inKey >= Key.D0 && inKey <= Key.D9) || (inKey >= Key.Oem1 && inKey <= Key.Oem102))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Any key pressed with Shift or Alt passes here, for example Shift+1. OnTextChanged
        /// removes whatever character it produces.
        /// </summary>
        private Boolean IsActionKey(Key inKey)
        {
            return inKey == Key.Delete ||
              inKey == Key.Back ||
              inKey == Key.Tab ||
              inKey == Key.Return ||
              Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
              Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
        }

        /// <summary>
        /// Removes every character outside A to Z and the underscore. Lower-case letters are
        /// dropped, not upper-cased, so "Ab_1" becomes "A_".
        /// </summary>
        private string LeaveOnlyAutorisedCaracters(string inString)
        {
            var RetVal = inString;

            foreach (var s in inString.ToCharArray())
            {
                if (!IsAutorisedKey(s))
                    RetVal = RetVal.Replace(s.ToString(), "");
            }

            return RetVal;
        }

        private bool IsAutorisedKey(char inKey)
        {
            if ((inKey >= 'A' && inKey <= 'Z') || inKey == '_')
                return true;
            else
                return false;
        }

        protected void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Setting Handled stops the key before it reaches the text box, unless it is a letter,
            // digit or Oem key, or an action key. Pasted text does not pass through here.
            e.Handled = (!IsAutorisedKey(e.Key) && (!IsActionKey(e.Key)));
        }

        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting base.Text raises TextChanged again. The second pass finds nothing left to
            // remove, so it ends there. The caret stays after the text typed before it.
            var text = LeaveOnlyAutorisedCaracters(Text);
            var caret = CaretIndex - (Text.Length - text.Length);
            base.Text = text;
            CaretIndex = Math.Max(caret, 0);
        }
    }
}
