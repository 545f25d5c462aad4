/*
 * Lets the user choose an image file and a bound data column for an image item. The ImageItem
 * setter fills a new item from the one given and shows its file and field. SetBindingColumns fills
 * the column choices. OK writes the path and the choice back into that item, which the caller then
 * reads from ImageItem.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Neodynamic.SDK.Printing;
using EtiqPro.Common;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour ImageItemDialog.xaml : fichier et colonne liée d'une image.
    /// Edits a copy of the item given to it.
    /// </summary>
    public partial class ImageItemDialog : Window
    {
        private ImageItem _item = new ImageItem();

        public ImageItemDialog()
        {
            InitializeComponent();
        }

        public ImageItem ImageItem
        {
            get { return _item; }
            set
            {
                _item = new ImageItem();
                _item.UpdateFrom(value);
                txtSourceFile.Text = _item.SourceFile;
                // A null DataField is shown as the empty choice.
                cboDataField.SelectedItem = _item.DataField ?? string.Empty;
            }
        }

        public void SetBindingColumns(List<QueryColumn> columns)
        {
            // This passes the current item's field, so call it after setting ImageItem; before
            // that, it passes the field of the blank starting item.
            DataFieldChoices.Fill(cboDataField, columns, _item.DataField);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Images|*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|Tous les fichiers|*.*";
            // ShowDialog returns a nullable bool, so a cancelled dialog leaves the path as it was.
            if (dlg.ShowDialog(this) == true)
                txtSourceFile.Text = dlg.FileName;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            _item.SourceFile = txtSourceFile.Text;
            _item.DataField = DataFieldChoices.Selected(cboDataField);
            DialogResult = true;
        }
    }
}
