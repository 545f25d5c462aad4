/*
 * Drives BLService's DataManager, ConfigManager and LabelManager end to end against the per-test
 * data folder that TestData sets up. The tests write CSV and data files there through the
 * managers, then check what the getters return: order with the default first, mappings read from
 * both ends, type defaults for empty parameters, and what deletion removes. The tests that read
 * rows call Init with a data source first, and GetDataRows then reads through that source.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EtiqPro.BL.Service;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using Neodynamic.SDK.Printing;
using Xunit;

namespace EtiqPro.Tests
{
    /// <summary>
    /// Rows, data sources, options, printers, data lists and labels through BLService and its managers, as the view models use them.
    /// </summary>
    public class BLServiceTests : TestData
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service and
        /// managers; only the program's statics are shared.
        /// </summary>
        private readonly BLService _service = new BLService();

        [Fact]
        public void CsvSourceRowsComeWithCheckAndQuantity()
        {
            // Two records under a Code;Libelle header, so row 1 is A2/Ecrou.
            File.WriteAllText(Path.Combine(Folder, "articles.csv"), "Code;Libelle\nA1;Vis\nA2;Ecrou\n");
            var source = new DsConfig { Title = "CSV", DsType = DataSourceType.Csv, FolderPath = Folder, ColumnDelimeter = ";", ColumntHeader = true };
            _service.DataManager.SaveDataSource(source);
            var list = new DataList("Articles", "Tous les articles", "articles.csv", null);
            _service.DataManager.SaveDataList(list);
            // Links the source titled CSV to the list's key; GetDataLists(saved) below finds the
            // list through this mapping, hence Single.
            _service.ConfigManager.SaveDataSourceMapping("CSV", new List<string> { list.Key });

            var saved = _service.DataManager.GetDataSources().Single();
            _service.Init(saved);
            var table = _service.DataManager.GetDataRows(_service.DataManager.GetDataLists(saved).Single());

            // The headers come back upper-cased, after a CHECK column and a QUANTITE column added
            // in front.
            Assert.Equal(new[] { "CHECK", "QUANTITE", "CODE", "LIBELLE" }, table.Columns.Cast<System.Data.DataColumn>().Select(o => o.ColumnName));
            // The added columns start at false and 0; the second record is A2/Ecrou.
            Assert.Equal(new object[] { false, 0, "A2", "Ecrou" }, table.Rows[1].ItemArray);
        }

        [Fact]
        public void DemoModeCapsRowsAtFive()
        {
            // A header N over the numbers 1 to 8, which gives eight rows.
            File.WriteAllText(Path.Combine(Folder, "n.csv"), "N\n" + string.Join("\n", Enumerable.Range(1, 8)) + "\n");
            _service.Init(new DsConfig { DsType = DataSourceType.Csv, FolderPath = Folder, ColumnDelimeter = ";", ColumntHeader = true });
            try
            {
                // IsDemo is a static flag, so the finally below resets it even if the assert
                // fails, and later tests stay out of demo mode.
                ProgramHelper.Instance.IsDemo = true;
                // In demo mode the same file gives only five rows.
                Assert.Equal(5, _service.DataManager.GetDataRows(new DataList("N", "", "n.csv", null)).Rows.Count);
            }
            finally
            {
                ProgramHelper.Instance.IsDemo = false;
            }
            // With the flag off, all eight rows come back.
            Assert.Equal(8, _service.DataManager.GetDataRows(new DataList("N", "", "n.csv", null)).Rows.Count);
        }

        [Fact]
        public void DataSourcesAreListedDefaultFirstAndLoseTheirLinksOnDelete()
        {
            _service.DataManager.SaveDataSource(new DsConfig { Title = "A", DsType = DataSourceType.Odbc, DbName = "dsn" });
            // B is saved second but marked as the default.
            _service.DataManager.SaveDataSource(new DsConfig { Title = "B", DsType = DataSourceType.Odbc, DbName = "dsn", IsDefault = true });
            _service.ConfigManager.SaveDataSourceMapping("A", new List<string> { "list.dat" });

            // The default source is listed first, whatever the order of saving.
            Assert.Equal(new[] { "B", "A" }, _service.DataManager.GetDataSources().Select(o => o.Title));

            // A rename, as the data source screen saves it: the old title goes, the new one comes.
            var old = _service.DataManager.GetDataSources().Single(o => o.Title == "A");
            // Deleting A also drops the mapping saved for it above.
            _service.DataManager.DeleteDataSource(old);
            _service.DataManager.SaveDataSource(new DsConfig { Title = "C", DsType = DataSourceType.Odbc, DbName = "dsn" });

            Assert.Equal(new[] { "B", "C" }, _service.DataManager.GetDataSources().Select(o => o.Title));
            // list.dat was linked only to A, and C was saved with no links, so no source remains
            // for it.
            Assert.Empty(_service.ConfigManager.GetDataSourceByDataListMapping("list.dat"));
        }

        [Fact]
        public void OptionsAndParametersAreSavedAndReadBack()
        {
            // The current data folder is passed back unchanged, so saving the options does not
            // move the folder the test works in.
            var dataFolder = Properties.Settings.Default.DataFolderPath;
            _service.ConfigManager.SaveBaseConfiguration(new BaseConfig { DataFolderPath = dataFolder, ResetQty = true });
            var config = _service.ConfigManager.GetBaseConfiguration();
            Assert.True(config.ResetQty);
            Assert.Equal(dataFolder, config.DataFolderPath);
            _service.ConfigManager.SaveBaseConfiguration(new BaseConfig { DataFolderPath = dataFolder, ResetQty = false });

            // Only the integer parameter has a value; the other three are saved with null.
            _service.ConfigManager.SaveParameters(new List<Parameter>
            {
                new Parameter("S", "texte", null, ParameterType.TypeString),
                new Parameter("D", "date", null, ParameterType.TypeDate),
                new Parameter("B", "oui/non", null, ParameterType.TypeBool),
                new Parameter("I", "entier", 12, ParameterType.TypeInteger)
            });
            var values = _service.ConfigManager.GetParameters().Select(o => o.Value);
            // Nulls come back as a default for each type: an empty string, 1 January 1900 and
            // false. The 12 is kept, and so is the saved order.
            Assert.Equal(new object[] { "", new System.DateTime(1900, 1, 1), false, 12 }, values);
        }

        [Fact]
        public void PrintersAreSavedDefaultFirst()
        {
            // Atelier prints through a driver by name, Quai through a network address and port;
            // only Quai is the default.
            _service.ConfigManager.SavePrintSetting(new List<PrintSettings>
            {
                new PrintSettings { Title = "Atelier", PrinterType = CommunicationType.MsPrinterDriver, PrinterName = "TSC" },
                new PrintSettings { Title = "Quai", PrinterType = CommunicationType.Network, NetworkIPAddress = "127.0.0.1", NetworkPort = 9100, IsDefault = true }
            });

            var printers = _service.ConfigManager.GetPrintSettings();
            // The default printer comes first although it was saved second, and its port survives
            // the round trip.
            Assert.Equal(new[] { "Quai", "Atelier" }, printers.Select(o => o.Title));
            Assert.Equal(9100, printers[0].NetworkPort);
        }

        [Fact]
        public void DataListsAreSavedReadDuplicatedDeletedAndLinked()
        {
            var list = new DataList("Stock", "Articles en stock", "select * from STOCK", null);
            _service.DataManager.SaveDataList(list);
            // The links are saved from the list's side; the getters below read them from the
            // source's side and the label's side.
            _service.ConfigManager.SaveDataListMapping(list.Key, new List<string> { "SQL" });
            _service.ConfigManager.SaveDataListLabelMapping(list.Key, new List<string> { "label.dat" });

            Assert.Equal("select * from STOCK", _service.DataManager.GetDataListByFilename(list.Filename).Query);
            Assert.Equal(new[] { list.Key }, _service.ConfigManager.GetDataListByDataSourceMapping("SQL"));
            Assert.Equal(new[] { list.Key }, _service.ConfigManager.GetDataListByLabelMapping("label.dat"));

            // The copy keeps the title, so two lists named Stock exist; GetDataLists(null) applies
            // no source filter and lists both.
            FileHelper.DuplicateDataList(list.Filename);
            var lists = _service.DataManager.GetDataLists(null);
            Assert.Equal(2, lists.Count(o => o.Title == "Stock"));

            // Deleting the original leaves only the copy, and the original's file can no longer be
            // read.
            _service.DataManager.DeleteDataList(list);
            Assert.Single(_service.DataManager.GetDataLists(null));
            Assert.Null(_service.DataManager.GetDataListByFilename(list.Filename));
        }

        [Fact]
        public void LabelsAreSavedListedFilteredByDataListAndDeleted()
        {
            var label = new Label("Colis", "Etiquette colis", "<xml/>", null);
            var other = new Label("Article", "Etiquette article", "<xml/>", null);
            _service.LabelManager.SaveLabel(label);
            _service.LabelManager.SaveLabel(other);
            _service.ConfigManager.SaveLabelDataListMapping(label.Key, new List<string> { "stock.dat" });

            // With no data list, all labels come back, sorted by title: Article was saved after
            // Colis but is listed first.
            Assert.Equal(new[] { "Article", "Colis" }, _service.LabelManager.GetLabels(null).Select(o => o.Title));
            // With stock.dat, only the labels mapped to it come back, here Colis.
            Assert.Equal(new[] { "Colis" }, _service.LabelManager.GetLabels("stock.dat").Select(o => o.Title));
            Assert.Equal("<xml/>", _service.LabelManager.GetLabelByFilename(label.Filename).Data);

            _service.LabelManager.DeleteLabel(label);
            Assert.Equal(new[] { "Article" }, _service.LabelManager.GetLabels(null).Select(o => o.Title));
        }
    }
}
