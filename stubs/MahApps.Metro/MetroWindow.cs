// Stand-in for MahApps.Metro: MetroWindow, a plain WPF window, and the XAML namespace mapping. Written from the program's callers; not the vendor's code.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The program's windows derive from it; it adds nothing to Window.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
