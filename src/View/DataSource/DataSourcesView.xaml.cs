using System.Windows.Controls;

namespace EtiqPro.View.DataSource
{
    /// <summary>
    /// Logique d'interaction pour DataSourcesView.xaml
    /// </summary>
    public partial class DataSourcesView : UserControl
    {
        public DataSourcesView()
        {
            InitializeComponent();
        }
    }
}
