// Stand-in for MahApps.Metro: ProgressRing, a busy indicator shown while IsActive. Written from the program's callers; not the vendor's code.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Shows an indeterminate progress bar while IsActive is true and is collapsed otherwise.
    /// The template is built in code, so no theme resource is needed.
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        public ProgressRing()
        {
            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(FrameworkElement.WidthProperty, 120.0);
            bar.SetValue(FrameworkElement.HeightProperty, 12.0);
            bar.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            bar.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            Template = new ControlTemplate(typeof(ProgressRing)) { VisualTree = bar };
            Visibility = Visibility.Collapsed;
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
