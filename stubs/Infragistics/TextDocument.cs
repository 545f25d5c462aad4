// Stand-in for Infragistics documents: TextDocument (plain text with a change event), its snapshot and TSqlLanguage. Written from the program's callers; not the vendor's code.
using System;

namespace Infragistics.Documents
{
    /// <summary>
    /// Holds plain text; touches no WPF type, so view models using it run without WPF.
    /// </summary>
    public class TextDocument
    {
        private string _text = "";

        /// <summary>
        /// The language of the text; kept for the caller, it changes nothing here.
        /// </summary>
        public object Language { get; set; }

        public TextSnapshot CurrentSnapshot
        {
            get { return new TextSnapshot(_text); }
        }

        /// <summary>
        /// Raised whenever the text changes, InitializeText included.
        /// </summary>
        public event EventHandler TextChanged;

        public void InitializeText(string text)
        {
            SetText(text);
        }

        /// <summary>
        /// Used by the editor control to write the user's edits back.
        /// </summary>
        internal void SetText(string text)
        {
            text = text ?? "";
            if (text == _text)
            {
                return;
            }
            _text = text;
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The text of a document at the time the snapshot was taken.
    /// </summary>
    public class TextSnapshot
    {
        private readonly string _text;

        internal TextSnapshot(string text)
        {
            _text = text;
        }

        public string GetText()
        {
            return _text;
        }
    }
}

namespace Infragistics.Documents.Parsing
{
    /// <summary>
    /// Marks a document as T-SQL text.
    /// </summary>
    public class TSqlLanguage
    {
    }
}
