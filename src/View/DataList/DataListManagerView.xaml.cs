using System.Windows.Controls;

namespace EtiqPro.View.DataList
{
    /// <summary>
    /// Logique d'interaction pour DataListManagerView.xaml
    /// </summary>
    public partial class DataListManagerView : UserControl
    {
        public DataListManagerView()
        {
            InitializeComponent();
        }
    }
}
