using System.Windows.Controls;

namespace EtiqPro.View.DataList
{
    /// <summary>
    /// Logique d'interaction pour AddDataListView.xaml
    /// </summary>
    public partial class AddDataListView : UserControl
    {
        public AddDataListView()
        {
            InitializeComponent();
        }
    }
}
