using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MahApps.Metro.Controls;

using EtiqPro.Common.Business;


namespace EtiqPro.View.Other
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : MetroWindow
    {
             
        #region Constructors

        public About()
        {
            InitializeComponent();

            // If reading any attribute throws, the labels after it are not set and the window
            // still opens.
            try
            {
                ProductName.Content = "Logiciel : " + UITools.GetAssemblyProductAttribute().Product;
                ProductVersion.Content = "Version : " + new string(UITools.GetAssemblyVersion().ToString().Take(5).ToArray());
                Copyright.Content = UITools.GetAssemblyCopyrightAttribute().Copyright;
                CompanyName.Content = UITools.GetAssemblyCompanyAttribute().Company;
            }
            catch
            {

            }
        }

        #endregion

        #region Control Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
