using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Neodynamic.SDK.Printing;
using EtiqPro.Common.Business;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour FontDialog.xaml : nom et taille de la police d'un texte ou d'un
    /// code-barres. Edits a copy of the font given to it.
    /// </summary>
    public partial class FontDialog : Window
    {
        private Font _font = new Font();

        public FontDialog()
        {
            InitializeComponent();
            // The printer's built-in font first, then the fonts installed on this machine.
            cboName.ItemsSource = new[] { "NativePrinterFontA" }
                .Concat(Fonts.SystemFontFamilies.Select(o => o.Source).OrderBy(o => o)).ToList();
            ShowFont();
        }

        public Font Font
        {
            get { return _font; }
            set
            {
                _font = new Font();
                if (value != null)
                    _font.UpdateFrom(value);
                ShowFont();
            }
        }

        private void ShowFont()
        {
            cboName.Text = _font.Name;
            txtSize.Text = _font.Size.ToString(CultureInfo.CurrentCulture);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            double size;
            if (string.IsNullOrWhiteSpace(cboName.Text)
                || !double.TryParse(txtSize.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out size) || size <= 0)
            {
                UITools.Instance.ShowMessageErrorAsync(this, "Veuillez saisir une police et une taille supérieure à 0.");
                return;
            }
            _font.Name = cboName.Text.Trim();
            _font.Size = size;
            DialogResult = true;
        }
    }
}
