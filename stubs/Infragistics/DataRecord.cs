// Stand-in for Infragistics data presenter: DataRecord and its cells, the record manager and the selection. Written from the program's callers; not the vendor's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// One item of the grid's source (a DataRowView for a DataView or DataTable source).
    /// </summary>
    public class DataRecord
    {
        internal DataRecord(object dataItem)
        {
            DataItem = dataItem;
            Cells = new CellCollection(dataItem);
        }

        public object DataItem { get; }

        public CellCollection Cells { get; }
    }

    public class CellCollection
    {
        private readonly object _dataItem;

        internal CellCollection(object dataItem)
        {
            _dataItem = dataItem;
        }

        public Cell this[string name]
        {
            get
            {
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(_dataItem).Find(name, true);
                if (descriptor == null)
                {
                    throw new ArgumentException("No field named " + name + ".");
                }
                return new Cell(_dataItem, descriptor);
            }
        }
    }

    /// <summary>
    /// Reads and writes the item's value; a DataRowView stores null as DBNull.
    /// </summary>
    public class Cell
    {
        private readonly object _dataItem;
        private readonly PropertyDescriptor _descriptor;

        internal Cell(object dataItem, PropertyDescriptor descriptor)
        {
            _dataItem = dataItem;
            _descriptor = descriptor;
        }

        public object Value
        {
            get { return _descriptor.GetValue(_dataItem); }
            set
            {
                if (value == null && _dataItem is DataRowView)
                {
                    value = DBNull.Value;
                }
                _descriptor.SetValue(_dataItem, value);
            }
        }
    }

    public class RecordManager
    {
        private readonly XamDataGrid _grid;

        internal RecordManager(XamDataGrid grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// The rows the grid shows, in its current order.
        /// </summary>
        public IEnumerable<DataRecord> GetFilteredInDataRecords()
        {
            return _grid.ViewItems().Select(o => new DataRecord(o)).ToList();
        }
    }

    public class SelectedItemsHolder
    {
        private readonly XamDataGrid _grid;

        internal SelectedItemsHolder(XamDataGrid grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// The selected rows, in the grid's current order.
        /// </summary>
        public IList<DataRecord> Records
        {
            get
            {
                HashSet<object> selected = new HashSet<object>(_grid.SelectedRows());
                return _grid.ViewItems().Where(selected.Contains).Select(o => new DataRecord(o)).ToList();
            }
        }
    }
}
