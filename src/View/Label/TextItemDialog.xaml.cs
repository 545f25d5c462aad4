/*
 * Edits the text and bound data column of a text item. The TextItem setter fills a new item from
 * the one given and shows its values. OK writes the text box and the column choice back into that
 * item for the caller to read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Neodynamic.SDK.Printing;
using EtiqPro.Common;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour TextItemDialog.xaml : texte et colonne liée d'un élément texte.
    /// Edits a copy of the item given to it.
    /// </summary>
    public partial class TextItemDialog : Window
    {
        private TextItem _item = new TextItem();

        public TextItemDialog()
        {
            InitializeComponent();
        }

        public TextItem TextItem
        {
            get { return _item; }
            set
            {
                _item = new TextItem();
                _item.UpdateFrom(value);
                txtText.Text = _item.Text;
                cboDataField.SelectedItem = _item.DataField ?? string.Empty;
            }
        }

        public void SetBindingColumns(List<QueryColumn> columns)
        {
            // This uses the current item's field, so call it after setting TextItem.
            DataFieldChoices.Fill(cboDataField, columns, _item.DataField);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            _item.Text = txtText.Text;
            _item.DataField = DataFieldChoices.Selected(cboDataField);
            DialogResult = true;
        }
    }
}
