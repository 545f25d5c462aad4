using System.Windows.Controls;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour LabelManagerView.xaml
    /// </summary>
    public partial class LabelManagerView : UserControl
    {
        public LabelManagerView()
        {
            InitializeComponent();
        }
    }
}
