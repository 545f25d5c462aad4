// Stand-in for Infragistics data presenter: XamDataGrid, a WPF DataGrid fed by DataSource with fields set up by FieldLayoutInitialized. Written from the program's callers; not the vendor's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter.Events;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// Each new DataSource (an IEnumerable such as a DataView, or an IListSource such as a
    /// DataTable) gets a new FieldLayout, one field per item property; FieldLayoutInitialized is
    /// raised, then the columns are built from the fields' settings and the rows are shown.
    /// Columns are read-only unless their field allows editing; rows cannot be added or deleted.
    /// </summary>
    public class XamDataGrid : Decorator
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(object), typeof(XamDataGrid),
            new FrameworkPropertyMetadata(null, OnDataSourceChanged));

        private readonly DataGrid _grid;
        private IEnumerable _items;
        private FieldLayout _fieldLayout;

        public XamDataGrid()
        {
            _grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                SelectionMode = DataGridSelectionMode.Extended,
                SelectionUnit = DataGridSelectionUnit.FullRow
            };
            _grid.CurrentCellChanged += Grid_CurrentCellChanged;
            Child = _grid;
            RecordManager = new RecordManager(this);
            SelectedItems = new SelectedItemsHolder(this);
        }

        public event EventHandler<FieldLayoutInitializedEventArgs> FieldLayoutInitialized;

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Every row of the source, in the source's order.
        /// </summary>
        public IEnumerable<DataRecord> Records
        {
            get
            {
                return _items == null ? new List<DataRecord>() : _items.Cast<object>().Select(o => new DataRecord(o)).ToList();
            }
        }

        public RecordManager RecordManager { get; }

        public SelectedItemsHolder SelectedItems { get; }

        internal IEnumerable<object> ViewItems()
        {
            return _grid.Items.Cast<object>().Where(o => o != CollectionView.NewItemPlaceholder);
        }

        internal IEnumerable<object> SelectedRows()
        {
            return _grid.SelectedItems.Cast<object>();
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamDataGrid grid = (XamDataGrid)d;
            if (grid.IsInitialized)
            {
                grid.Rebuild();
            }
        }

        /// <summary>
        /// A source set while the XAML is still being read is shown once every attribute,
        /// FieldLayoutInitialized included, is in place.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (DataSource != null)
            {
                Rebuild();
            }
        }

        private void Rebuild()
        {
            IListSource listSource = DataSource as IListSource;
            _items = listSource != null ? listSource.GetList() : DataSource as IEnumerable;
            _grid.ItemsSource = null;
            _grid.Columns.Clear();
            _fieldLayout = null;
            if (_items == null)
            {
                return;
            }

            _fieldLayout = new FieldLayout(GetItemProperties(_items).Cast<PropertyDescriptor>().Select(o => new Field(o)));
            FieldLayoutInitialized?.Invoke(this, new FieldLayoutInitializedEventArgs(_fieldLayout));

            foreach (Field field in _fieldLayout.Fields)
            {
                field.Column = CreateColumn(field);
                _grid.Columns.Add(field.Column);
            }
            _grid.ItemsSource = _items;
        }

        private static PropertyDescriptorCollection GetItemProperties(IEnumerable items)
        {
            ITypedList typedList = items as ITypedList;
            if (typedList != null)
            {
                return typedList.GetItemProperties(null);
            }
            object first = items.Cast<object>().FirstOrDefault();
            return first != null ? TypeDescriptor.GetProperties(first) : PropertyDescriptorCollection.Empty;
        }

        private static DataGridColumn CreateColumn(Field field)
        {
            FieldSettings settings = field.Settings;
            // The descriptor itself is the path, so any column name works.
            Binding binding = new Binding { Path = new PropertyPath("(0)", field.Descriptor), ValidatesOnExceptions = true };
            Type type = settings.EditAsType ?? field.Descriptor.PropertyType;

            DataGridBoundColumn column;
            if (type == typeof(bool) || type == typeof(bool?))
            {
                column = new DataGridCheckBoxColumn();
            }
            else
            {
                column = new DataGridTextColumn();
                if (settings.EditAsType != null)
                {
                    binding.Converter = new EditAsConverter(settings.EditAsType);
                }
            }
            column.Binding = binding;
            column.SortMemberPath = field.Name;
            column.Header = field.Label;
            column.IsReadOnly = settings.AllowEdit != true || field.Descriptor.IsReadOnly;
            if (settings.LabelWidth.HasValue)
            {
                column.Width = new DataGridLength(settings.LabelWidth.Value);
            }
            if (settings.CellValuePresenterStyle != null)
            {
                column.CellStyle = settings.CellValuePresenterStyle;
            }
            if (settings.LabelPresenterStyle != null)
            {
                column.HeaderStyle = settings.LabelPresenterStyle;
            }
            return column;
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            DataGridColumn column = _grid.CurrentColumn;
            if (_fieldLayout == null || column == null || column.IsReadOnly)
            {
                return;
            }
            Field field = _fieldLayout.Fields.FirstOrDefault(o => o.Column == column);
            if (field != null && field.Settings.CellClickAction == CellClickAction.EditCell)
            {
                // Deferred so the cell is current and focused when editing starts.
                Dispatcher.BeginInvoke(new Action(() => _grid.BeginEdit()), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Edited text must convert to the field's EditAsType; otherwise the cell shows a
        /// validation error and keeps the old value. Empty text stores DBNull.
        /// </summary>
        private class EditAsConverter : IValueConverter
        {
            private readonly Type _type;

            public EditAsConverter(Type type)
            {
                _type = type;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return System.Convert.ToString(value, culture);
            }

            /// <summary>
            /// targetType is the source's type: the checked value is converted on to it.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string text = value as string;
                if (text != null && text.Trim().Length == 0)
                {
                    return DBNull.Value;
                }
                object checkedValue = System.Convert.ChangeType(value, _type, culture);
                Type sourceType = Nullable.GetUnderlyingType(targetType) ?? targetType;
                if (sourceType.IsInstanceOfType(checkedValue))
                {
                    return checkedValue;
                }
                return System.Convert.ChangeType(checkedValue, sourceType, culture);
            }
        }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class FieldLayoutInitializedEventArgs : EventArgs
    {
        public FieldLayoutInitializedEventArgs(FieldLayout fieldLayout)
        {
            FieldLayout = fieldLayout;
        }

        public FieldLayout FieldLayout { get; }
    }
}
