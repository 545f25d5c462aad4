// Stand-in for Infragistics data presenter: FieldLayout, its fields and their settings. Written from the program's callers; not the vendor's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.DataPresenter
{
    public enum CellClickAction
    {
        Default,
        EditCell
    }

    /// <summary>
    /// The fields of the grid's source, one per item property, in the source's order.
    /// </summary>
    public class FieldLayout
    {
        internal FieldLayout(IEnumerable<Field> fields)
        {
            Fields = new FieldCollection(fields.ToList());
        }

        public FieldCollection Fields { get; }
    }

    public class FieldCollection : ReadOnlyCollection<Field>
    {
        internal FieldCollection(IList<Field> fields)
            : base(fields)
        {
        }

        /// <summary>
        /// The field with that name (case ignored); throws when there is none.
        /// </summary>
        public Field this[string name]
        {
            get
            {
                Field field = this.FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
                if (field == null)
                {
                    throw new ArgumentException("No field named " + name + ".");
                }
                return field;
            }
        }
    }

    public class Field
    {
        internal Field(PropertyDescriptor descriptor)
        {
            Descriptor = descriptor;
            Label = descriptor.Name;
            Settings = new FieldSettings();
        }

        public string Name
        {
            get { return Descriptor.Name; }
        }

        /// <summary>
        /// The column header; the field's name unless set.
        /// </summary>
        public object Label { get; set; }

        public FieldSettings Settings { get; }

        internal PropertyDescriptor Descriptor { get; }

        internal DataGridColumn Column { get; set; }
    }

    /// <summary>
    /// Read when the grid builds its columns, right after FieldLayoutInitialized.
    /// </summary>
    public class FieldSettings
    {
        /// <summary>
        /// Only true makes the column editable.
        /// </summary>
        public bool? AllowEdit { get; set; }

        /// <summary>
        /// EditCell starts editing as soon as a cell of the field becomes current.
        /// </summary>
        public CellClickAction CellClickAction { get; set; }

        /// <summary>
        /// Boolean gives a check box column; another type is what edited text must convert to.
        /// </summary>
        public Type EditAsType { get; set; }

        public double? LabelWidth { get; set; }

        /// <summary>
        /// Applied as the column's CellStyle: its TargetType must be DataGridCell (or a base type).
        /// </summary>
        public Style CellValuePresenterStyle { get; set; }

        /// <summary>
        /// Applied as the column's HeaderStyle: its TargetType must be DataGridColumnHeader (or a base type).
        /// </summary>
        public Style LabelPresenterStyle { get; set; }
    }
}
