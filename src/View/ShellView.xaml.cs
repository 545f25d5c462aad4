/*
 * Main window that gates start-up on the EtiqPro licence. When initialized it registers the
 * ThermalLabel editor and SDK licences, checks the stored licence, and if that is not valid opens
 * LicenceView modally and checks again, closing itself when still not valid. A valid licence sets
 * the demo flag and the title. Closing is cancelled while ViewModelLocator reports busy, otherwise
 * the locator is cleaned up; the view model can also request closing through ICloseable.
 */
using EtiqPro.BL.Helpers;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Properties;
using EtiqPro.View.Other;
using EtiqPro.ViewModel;
using System;
using System.ComponentModel;

using MahApps.Metro.Controls;
using Pro.Licensing;
using Portable.Licensing;
using Neodynamic.Windows.WPF.ThermalLabelEditor;
using Neodynamic.SDK.Printing;


namespace EtiqPro.View
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : MetroWindow
    {
        #region Constructors

        public ShellView()
        {
            InitializeComponent();
            this.Closing += new CancelEventHandler(MetroWindow_Closing);

            #region Nouvelle ViewModelLocator

            // A DataContext implementing ICloseable can close this window by raising RequestClose.
            if (DataContext is ICloseable)
            {
                (DataContext as ICloseable).RequestClose += (_, __) => { this.Close(); };
            }

            #endregion
        }

        #endregion

        #region ControlEvents

        private void MetroWindow_Initialized(object sender, EventArgs e)
        {
            bool canClose = false;
            try
            {
                
                // Licence des composants ThermalLabel
                ThermalLabelEditor.LicenseOwner = ProgramHelper.Instance.EditorOwner;
                ThermalLabelEditor.LicenseKey = ProgramHelper.Instance.EditorKey;

                ThermalLabel.LicenseOwner = ProgramHelper.Instance.SDKOwner;
                ThermalLabel.LicenseKey = ProgramHelper.Instance.SDKKey;


                // Licence Etiqpro
                LicenceHelper licenceHelper = LicenceHelper.Instance;
                LicensingManager manager = licenceHelper.LicensingManager;
                Portable.Licensing.License licence = null;
                // Only a failure of this first check sets canClose, so the outer catch both shows
                // the error and closes the window; later exceptions, such as from the second
                // check, just show the error.
                try
                {
                    licence = manager.CheckLicense();
                }
                catch (Exception)
                {
                    canClose = true;
                    throw;
                }

                if (!licenceHelper.IsLicenceValide(licence))
                {
                    LicenceView licenceView = new LicenceView();
                    licenceView.ShowDialog();

                    licence = manager.CheckLicense();
                }

                if (!licenceHelper.IsLicenceValide(licence))
                {
                    this.Close();
                }
                else
                {
                    ProgramHelper.Instance.IsDemo = (licence.Type == LicenseType.Trial);
                    if (ProgramHelper.Instance.IsDemo)
                        this.Title = string.Format(Properties.Resources.EtiqProDemoTitleFormat, UITools.GetAssemblyProductAttribute().Product);
                    // Uses the current title as input, so for a trial the demo title set just
                    // above is passed into the licence format along with the customer company.
                    base.Title = string.Format(Properties.Resources.EtiqProLicenseTitleFormat, base.Title, licence.Customer.Company);
                }

            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
                if (canClose)
                    this.Close();
            }
        }

        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (!ViewModelLocator.IsBusy)
                {
                    ViewModelLocator.Cleanup();
                }
                else
                {
                    // Cancelling here also stops the Close calls made during initialization while
                    // the locator is busy.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }
 
        #endregion
    }
}
