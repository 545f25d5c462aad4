// Stand-in for Infragistics editors: XamSyntaxEditor, a text box showing and editing a bound TextDocument. Written from the program's callers; not the vendor's code.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Infragistics.Documents;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Editors")]

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// Shows the text of Document and writes every edit back into it, which raises the
    /// document's TextChanged.
    /// </summary>
    public class XamSyntaxEditor : TextBox
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof(TextDocument), typeof(XamSyntaxEditor),
            new FrameworkPropertyMetadata(null, OnDocumentChanged));

        private bool _updating;

        public XamSyntaxEditor()
        {
            // The editor here is a plain TextBox, so it never colors text by the document's
            // language the way the vendor's syntax editor does.
            AcceptsReturn = true;
            AcceptsTab = true;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_updating && Document != null)
            {
                _updating = true;
                try
                {
                    Document.SetText(Text);
                }
                finally
                {
                    _updating = false;
                }
            }
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamSyntaxEditor editor = (XamSyntaxEditor)d;
            if (e.OldValue != null)
            {
                ((TextDocument)e.OldValue).TextChanged -= editor.Document_TextChanged;
            }
            if (e.NewValue != null)
            {
                ((TextDocument)e.NewValue).TextChanged += editor.Document_TextChanged;
            }
            editor.ShowDocument();
        }

        private void Document_TextChanged(object sender, EventArgs e)
        {
            if (!_updating)
            {
                ShowDocument();
            }
        }

        private void ShowDocument()
        {
            _updating = true;
            try
            {
                Text = Document != null ? Document.CurrentSnapshot.GetText() : "";
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
