// Stand-in for Neodynamic.Windows.ThermalLabelEditor (the WPF label editor): the tool enum and the multiple-selection item type.
// Written from the program's callers; not the vendor's code.
using Neodynamic.SDK.Printing;

namespace Neodynamic.Windows.ThermalLabelEditor
{
    public enum EditorTool
    {
        Pointer,
        Rectangle,
        Ellipse,
        Line,
        Text,
        Image,
        Barcode
    }

    /// <summary>A selection of several items. This editor selects one item at a time, so it never makes one.</summary>
    public sealed class MultipleSelectionItem : Item
    {
    }
}
