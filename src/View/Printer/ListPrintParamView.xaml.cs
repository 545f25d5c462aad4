using System.Windows.Controls;

namespace EtiqPro.View.Printer
{
    /// <summary>
    /// Logique d'interaction pour ListPrintParamView.xaml
    /// </summary>
    public partial class ListPrintParamView : UserControl
    {
        public ListPrintParamView()
        {
            InitializeComponent();
        }
    }
}
