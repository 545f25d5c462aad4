using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using EtiqPro.Common;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// The column combo of the text, image and barcode dialogs.
    /// </summary>
    internal static class DataFieldChoices
    {
        /// <summary>
        /// Fills the column choices: an empty one first (no binding), then the columns. A column
        /// the item is bound to but which is no longer listed is kept as a choice.
        /// </summary>
        public static void Fill(ComboBox combo, List<QueryColumn> columns, string dataField)
        {
            var names = new List<string> { string.Empty };
            names.AddRange(columns.Select(o => o.Name));
            if (!string.IsNullOrEmpty(dataField) && !names.Contains(dataField))
                names.Add(dataField);
            combo.ItemsSource = names;
            combo.SelectedItem = dataField ?? string.Empty;
        }

        /// <summary>
        /// The chosen column, or null for no binding.
        /// </summary>
        public static string Selected(ComboBox combo)
        {
            var field = combo.SelectedItem as string;
            return string.IsNullOrEmpty(field) ? null : field;
        }
    }
}
