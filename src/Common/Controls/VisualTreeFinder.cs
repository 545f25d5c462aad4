/*
 * Walks up the WPF visual tree from an element and returns the nearest ancestor of type T. It
 * returns null when there is none, and the element itself is never tested.
 */
using System.Windows;
using System.Windows.Media;

namespace EtiqPro.Common.Controls
{
    /// <summary>
    /// Static class VisualTreeFinder to find the control of a particular type.
    /// </summary> 
    public static class VisualTreeFinder
    {
        public static T FindParentControl<T>(DependencyObject outerDepObj) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(outerDepObj);

            // An element with no visual parent yields null here.
            if (parent == null) return null;

            if (parent is T)
                return parent as T;

            do
            {
                if (parent is T)
                    return parent as T;

                parent = VisualTreeHelper.GetParent(parent);

            } while (parent != null);
            return null;
        }
    }
}
