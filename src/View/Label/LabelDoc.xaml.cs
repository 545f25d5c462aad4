/*
 * Edits the unit, size, top margin and gap of a label. The caller sets the four numeric properties
 * before showing the window. Window_Loaded copies them into the text boxes, and OK parses them
 * back in the same current culture. The unit skips this path: LabelUnit reads and writes the combo
 * directly.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Neodynamic.SDK.Printing;
using EtiqPro.Common.Business;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour LabelDoc.xaml : unité, taille, marge haute et espace de l'étiquette.
    /// </summary>
    public partial class LabelDoc : Window
    {
        public LabelDoc()
        {
            InitializeComponent();
            cboUnit.ItemsSource = Enum.GetValues(typeof(UnitType));
            cboUnit.SelectedItem = UnitType.Mm;
        }

        public UnitType LabelUnit
        {
            // The cast needs a selection, which the constructor gives by choosing Mm.
            get { return (UnitType)cboUnit.SelectedItem; }
            set { cboUnit.SelectedItem = value; }
        }

        public double LabelWidth { get; set; }

        public double LabelHeight { get; set; }

        public double MarginTop { get; set; }

        public double GapLength { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtWidth.Text = LabelWidth.ToString(CultureInfo.CurrentCulture);
            txtHeight.Text = LabelHeight.ToString(CultureInfo.CurrentCulture);
            txtMarginTop.Text = MarginTop.ToString(CultureInfo.CurrentCulture);
            txtGap.Text = GapLength.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The dialog stays open until every field holds a number: width and height above zero,
        /// margin and gap zero or more.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            double width, height, marginTop, gap;
            // The checks short-circuit, so a box is read only if every earlier box passed. For
            // example, a width of "0" fails the first test.
            if (!Parse(txtWidth, out width) || width <= 0
                || !Parse(txtHeight, out height) || height <= 0
                || !Parse(txtMarginTop, out marginTop) || marginTop < 0
                || !Parse(txtGap, out gap) || gap < 0)
            {
                UITools.Instance.ShowMessageErrorAsync(this, "Veuillez saisir des nombres valides (largeur et hauteur supérieures à 0).");
                return;
            }
            // The properties change only after all four values pass, so a rejected OK keeps the
            // earlier values.
            LabelWidth = width;
            LabelHeight = height;
            MarginTop = marginTop;
            GapLength = gap;
            DialogResult = true;
        }

        private static bool Parse(TextBox box, out double value)
        {
            // NumberStyles.Float accepts a sign, a decimal point and an exponent but no group
            // separator, so "1e2" gives 100 and "1 000" fails.
            return double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }
}
