/*
 * Lets the user register a licence: on load the machine fingerprint from LicensingManager fills
 * the key box, and validation passes that key and the typed licence to AddLicence, then checks the
 * result through LicenceHelper. The window closes on a valid licence and stays open with an error
 * message otherwise; ShellView reads the licence again through CheckLicense after this dialog
 * returns rather than relying on its result.
 */
using EtiqPro.BL.Helpers;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Properties;
using MahApps.Metro.Controls;
using Portable.Licensing;
using Pro.Licensing;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EtiqPro.View.Other
{
    /// <summary>
    /// Interaction logic for LicenceView.xaml
    /// </summary>
    public partial class LicenceView : MetroWindow
    {
        public LicenceView()
        {
            InitializeComponent();
        }

        #region MyRegion

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                tbClientKey.Text = LicensingManager.Instance.GetMachineFingerPrint();
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void btnValidate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LicenceHelper licenceHelper = LicenceHelper.Instance;
                // The key is read back from the box, so an edited key is what gets registered; any
                // exception here or in the check shows Licence invalide.
                License licence = licenceHelper.LicensingManager.AddLicence(tbClientKey.Text, tbClientLicense.Text);

                LicenceCheckResult licenceValidation = licenceHelper.GetCheckResultLicence(licence);
                if (licenceValidation != LicenceCheckResult.Valid)
                {
                    string error = "";
                    switch (licenceValidation)
                    {
                        case LicenceCheckResult.Invalid:
                            error = "Licence invalide";
                            break;
                        case LicenceCheckResult.Expired:
                            error = "Licence expirée";
                            break;
                    }
                    UITools.Instance.ShowMessageErrorAsync(this, error + " !");
                }
                else
                {
                    this.Close();
                }
            }
            catch (Exception)
            {
                UITools.Instance.ShowMessageErrorAsync(this, "Licence invalide !");
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult false makes ShowDialog return false for a cancel; the shell does not
            // read it and checks the licence again.
            DialogResult = false;
            this.Close();
        }
        #endregion

    }
}
