using System.Windows;

using EtiqPro.Common.Business;
using GalaSoft.MvvmLight.Threading;

namespace EtiqPro
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before StartupUri opens the main window, so view models can already post to
            // the UI thread and the default data lists are in place.
            DispatcherHelper.Initialize();
            FileHelper.CopyDefaultData();

            base.OnStartup(e);
        }
    }
}
