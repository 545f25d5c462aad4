// Stand-in for Infragistics editors: XamNumericInput, a text box holding a number in Value. Written from the program's callers; not the vendor's code.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Value follows the text, parsed as ValueType (Int32 by default) in the current culture;
    /// empty text gives null and text that does not parse leaves Value as it was. The text is
    /// rewritten from Value when Value changes from outside and when the box loses focus.
    /// </summary>
    public class XamNumericInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(XamNumericInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty ValueTypeProperty = DependencyProperty.Register(
            "ValueType", typeof(Type), typeof(XamNumericInput),
            new FrameworkPropertyMetadata(typeof(int), OnValueTypeChanged));

        private bool _updating;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Type ValueType
        {
            get { return (Type)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_updating)
            {
                ParseText();
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ShowValue();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamNumericInput input = (XamNumericInput)d;
            if (!input._updating)
            {
                input.ShowValue();
            }
        }

        private static void OnValueTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamNumericInput input = (XamNumericInput)d;
            if (!string.IsNullOrWhiteSpace(input.Text))
            {
                input.ParseText();
            }
        }

        private void ParseText()
        {
            string text = (Text ?? "").Trim();
            object value = null;
            if (text.Length > 0)
            {
                try
                {
                    value = Convert.ChangeType(text, ValueType ?? typeof(int), CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                    return;
                }
                catch (OverflowException)
                {
                    return;
                }
            }
            _updating = true;
            try
            {
                Value = value;
            }
            finally
            {
                _updating = false;
            }
        }

        private void ShowValue()
        {
            _updating = true;
            try
            {
                Text = Convert.ToString(Value, CultureInfo.CurrentCulture);
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
