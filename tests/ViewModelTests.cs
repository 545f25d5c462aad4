/*
 * Exercises the edit view models' DataValidation through INotifyDataErrorInfo. The tests check
 * which properties get which messages as the data source type, the printer connection or the
 * parameter type changes. They also check the quantity expansion that DataViewModel applies to
 * ticked rows before printing, the dirty state of a data list tab that never loaded, and that
 * DataViewModel keeps its printer and label when its combos clear.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using EtiqPro.Common.ViewModel;
using EtiqPro.ViewModel;
using Neodynamic.SDK.Printing;
using Xunit;

namespace EtiqPro.Tests
{
    /// <summary>
    /// Validation rules of the edit view models and the rows the data view prints.
    /// </summary>
    public class ViewModelTests : TestData
    {
        /// <summary>
        /// GetErrors can give null for a property without errors; the helper turns that into an
        /// empty array so that the tests can compare lengths and contents.
        /// </summary>
        private static string[] Errors(System.ComponentModel.INotifyDataErrorInfo vm, string property)
        {
            return (vm.GetErrors(property) ?? Enumerable.Empty<string>()).Cast<string>().ToArray();
        }

        [Fact]
        public void DataSourceChecksOnlyTheFieldsOfItsType()
        {
            // The folder name with a suffix added names a folder that does not exist.
            var csv = new DataSourceViewModel(new DsConfig { DsType = DataSourceType.Csv, Title = "", FolderPath = Folder + "-absent", ColumnDelimeter = "", DbName = "" }, null);
            csv.DataValidation();
            Assert.Equal(new[] { "Obligatoire." }, Errors(csv, "Title"));
            Assert.Equal(new[] { "Le répertoire n'existe pas." }, Errors(csv, "FolderPath"));
            Assert.Equal(new[] { "Obligatoire." }, Errors(csv, "ColumnDelimeter"));
            // DbName is empty too, but it belongs to other types, so CSV raises no error on it.
            Assert.Empty(Errors(csv, "DbName"));

            // The semicolon in the server name is refused, and SQL Server authentication makes the
            // user name and password required.
            var sql = new DataSourceViewModel(new DsConfig { DsType = DataSourceType.SqlServer, Title = "SQL", DbServerName = "srv;drop", DbName = "db", AuthenticationType = AuthenticationType.SqlServer, UserName = "", Password = "" }, null);
            sql.DataValidation();
            Assert.Equal(new[] { "Caractères interdits" }, Errors(sql, "DbServerName"));
            Assert.Equal(new[] { "Obligatoire." }, Errors(sql, "UserName"));
            Assert.Equal(new[] { "Obligatoire." }, Errors(sql, "Password"));

            var sage = new DataSourceViewModel(new DsConfig { DsType = DataSourceType.OdbcSage, Title = "SAGE", SageType = SageFileType.SageComptabilite100DriverName, UserName = "", File1 = "", File2 = "" }, null);
            sage.DataValidation();
            // With SageComptabilite100DriverName, File2 is required; after the switch to
            // SageGestionCommerciale100DriverName it is not, but File1 is.
            Assert.Equal(new[] { "Obligatoire." }, Errors(sage, "File2"));
            sage.SageType = SageFileType.SageGestionCommerciale100DriverName;
            sage.DataValidation();
            Assert.Empty(Errors(sage, "File2"));
            Assert.Equal(new[] { "Obligatoire." }, Errors(sage, "File1"));
        }

        [Fact]
        public void PrinterNeedsTheFieldsOfItsConnection()
        {
            var vm = new PrintParamViewModel(new PrintSettings { Title = "", Dpi = 0, PrinterType = CommunicationType.MsPrinterDriver, PrinterName = "" }, null);
            vm.DataValidation();
            // With a driver connection, the empty title, the zero Dpi and the empty printer name
            // each get one error.
            Assert.True(new[] { "Title", "Dpi", "PrinterName" }.All(o => Errors(vm, o).Length == 1));

            vm.PrinterType = CommunicationType.Network;
            vm.Title = "Quai";
            vm.Dpi = 203;
            vm.DataValidation();
            // On a network connection only the address and port are checked; the printer name no
            // longer is.
            Assert.Equal(new[] { "NetworkIPAddress", "NetworkPort" }, new[] { "Title", "Dpi", "PrinterName", "NetworkIPAddress", "NetworkPort" }.Where(o => Errors(vm, o).Length > 0));
            // The description is built from the address and port, which are both empty here.
            Assert.Equal("Adresse :  Port : ", vm.Description);
        }

        [Fact]
        public void ParameterNeedsAUniqueNameAndATypedValue()
        {
            // The list already holds DEPOT, so the parameter being edited cannot take that name.
            var list = new ParametersListViewModel(null) { ListParameters = new ObservableCollection<ParameterViewModel>() };
            list.ListParameters.Add(new ParameterViewModel(list, new Parameter("DEPOT", "Dépôt", "01", ParameterType.TypeString)));
            var vm = list.Parameter;
            vm.Name = "DEPOT";
            vm.Description = "Autre dépôt";
            // An integer parameter with no value is flagged as required.
            vm.DataType = ParameterType.TypeInteger;
            vm.DataValidation();
            Assert.Equal(new[] { "Ce nom est déjà utilisé." }, Errors(vm, "Name"));
            Assert.Equal(new[] { "Obligatoire." }, Errors(vm, "Value"));

            vm.DataType = ParameterType.TypeDate;
            // A date before 1900 is moved up to 1 January 1900 instead of raising an error.
            vm.Value = new DateTime(1850, 5, 1);
            vm.DataValidation();
            Assert.Empty(Errors(vm, "Value"));
            Assert.Equal(new DateTime(1900, 1, 1), vm.Value);
            // The edits mark the list as dirty.
            Assert.True(list.IsDirty());
        }

        [Fact]
        public void DataListTabWhoseListsNeverLoadedIsClean()
        {
            // As after a failed first load: the tick lists were never built.
            Assert.False(new AddDataListViewModel().IsDirty());
        }

        [Fact]
        public void PrintRowsRepeatEachTickedRowByItsQuantity()
        {
            var vm = new DataViewModel();
            vm.Data = new DataTable();
            vm.Data.Columns.Add("CHECK", typeof(bool));
            vm.Data.Columns.Add("QUANTITE", typeof(int));
            vm.Data.Columns.Add("CODE");
            // Worked through: A is ticked with 3 and gives three copies, B is unticked, C has 0, D
            // has no quantity, and E gives one copy, so the result is A, A, A, E.
            vm.Data.Rows.Add(true, 3, "A");
            vm.Data.Rows.Add(false, 2, "B");
            vm.Data.Rows.Add(true, 0, "C");
            vm.Data.Rows.Add(true, DBNull.Value, "D");
            vm.Data.Rows.Add(true, 1, "E");

            // GetDataPrint is private, so it is called by reflection.
            var rows = (DataTable)typeof(DataViewModel).GetMethod("GetDataPrint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            Assert.Equal(new[] { "A", "A", "A", "E" }, rows.Rows.Cast<DataRow>().Select(o => o["CODE"]));
            // Clone copies the columns without the rows, and the message built from it holds no
            // rows.
            Assert.Empty(new ViewPrintPreviewMessage("PRINT", rows.Clone(), null, null).Data.Rows);
        }

        [Fact]
        public void DataViewKeepsItsPrinterAndLabelWhenItsCombosClear()
        {
            var vm = new DataViewModel();
            var printer = new PrintSettings { Title = "Quai" };
            var label = new Label("Colis", "", "<xml/>", "colis.dat");
            vm.SelectedPrinter = printer;
            vm.SelectedLabel = label;

            // A null, as a cleared combo sends, does not replace the previous selection.
            vm.SelectedPrinter = null;
            vm.SelectedLabel = null;

            Assert.Same(printer, vm.SelectedPrinter);
            Assert.Same(label, vm.SelectedLabel);
        }
    }
}
