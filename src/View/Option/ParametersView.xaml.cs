using System.Windows.Controls;

namespace EtiqPro.View.Option
{
    /// <summary>
    /// Logique d'interaction pour ParametersView.xaml
    /// </summary>
    public partial class ParametersView : UserControl
    {
        public ParametersView()
        {
            InitializeComponent();
        }
    }
}
