using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Neodynamic.SDK.Printing;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.ViewModel.LabelEditor;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour BarcodeItemDialog.xaml : symbologie, valeur, tailles et colonne
    /// liée d'un code-barres. Edits a copy of the item given to it, through a BarcodeViewModel.
    /// </summary>
    public partial class BarcodeItemDialog : Window
    {
        private BarcodeItem _item = new BarcodeItem();

        public BarcodeItemDialog()
        {
            InitializeComponent();
            cboSymbology.ItemsSource = Enum.GetValues(typeof(BarcodeSymbology));
            DataContext = new BarcodeViewModel(_item);
        }

        public BarcodeItem BarcodeItem
        {
            get { return _item; }
            set
            {
                _item = new BarcodeItem();
                _item.UpdateFrom(value);
                DataContext = new BarcodeViewModel(_item);
                cboDataField.SelectedItem = _item.DataField ?? string.Empty;
            }
        }

        public void SetBindingColumns(List<QueryColumn> columns)
        {
            DataFieldChoices.Fill(cboDataField, columns, _item.DataField);
        }

        /// <summary>
        /// The numeric boxes are written to the item first (Enter does not move the focus away);
        /// the dialog stays open while one of them does not hold a number.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var boxes = new[] { txtBarWidth, txtBarHeight, txtModuleSize };
            foreach (var box in boxes)
                box.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (boxes.Any(o => Validation.GetHasError(o)))
            {
                UITools.Instance.ShowMessageErrorAsync(this, "Veuillez saisir des nombres valides.");
                return;
            }
            _item.DataField = DataFieldChoices.Selected(cboDataField);
            DialogResult = true;
        }
    }
}
