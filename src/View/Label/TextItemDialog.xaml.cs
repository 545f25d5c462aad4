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

        /// <summary>
        /// Fills the column choices: an empty one first (no binding), then the columns. A column
        /// the item is bound to but which is no longer listed is kept as a choice.
        /// </summary>
        public void SetBindingColumns(List<QueryColumn> columns)
        {
            var names = new List<string> { string.Empty };
            names.AddRange(columns.Select(o => o.Name));
            if (!string.IsNullOrEmpty(_item.DataField) && !names.Contains(_item.DataField))
                names.Add(_item.DataField);
            cboDataField.ItemsSource = names;
            cboDataField.SelectedItem = _item.DataField ?? string.Empty;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var field = cboDataField.SelectedItem as string;
            _item.Text = txtText.Text;
            _item.DataField = string.IsNullOrEmpty(field) ? null : field;
            DialogResult = true;
        }
    }
}
