using System;
using System.Globalization;
using System.Windows;
using Neodynamic.SDK.Printing;
using EtiqPro.Common.Business;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour ShapeItemDialog.xaml : épaisseur du trait d'un rectangle, d'une
    /// ellipse ou d'une ligne. Edits a copy of the shape given to it.
    /// </summary>
    public partial class ShapeItemDialog : Window
    {
        private ShapeItem _item;

        public ShapeItemDialog()
        {
            InitializeComponent();
        }

        public ShapeItem ShapeItem
        {
            get { return _item; }
            set
            {
                // ShapeItem is abstract: the copy is made of the given shape's own type.
                _item = (ShapeItem)Activator.CreateInstance(value.GetType());
                _item.UpdateFrom(value);
                txtStroke.Text = _item.StrokeThickness.ToString(CultureInfo.CurrentCulture);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            double stroke;
            if (!double.TryParse(txtStroke.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out stroke) || stroke < 0)
            {
                UITools.Instance.ShowMessageErrorAsync(this, "Veuillez saisir une épaisseur valide (0 ou plus).");
                return;
            }
            if (_item != null)
                _item.StrokeThickness = stroke;
            DialogResult = true;
        }
    }
}
