/*
 * Checks the rules the managers and services keep on their files and inputs. These cover mappings
 * replaced as a whole and readable from both ends, the per-type blanking of data source fields
 * with a single default, the CHECK and QUANTITE columns of read rows, CSV column naming and row
 * caps, and the refusal of writing SQL. Encryption of data files and the reading back of
 * SerializableStringDictionary are checked too. Most tests start in TestData's empty per-test
 * folder, so absent files are the starting state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EtiqPro.BL.Service;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.DAL;
using Xunit;

namespace EtiqPro.Tests
{
    /// <summary>
    /// Rules and error paths of the configuration files, data sources and CSV reading.
    /// </summary>
    public class RuleTests : TestData
    {
        private readonly BLService _service = new BLService();

        [Fact]
        public void MappingsAreReplacedWholeAndMissingFilesGiveEmptyDefaults()
        {
            var config = _service.ConfigManager;
            // Nothing has been saved in the new folder yet: the lists come back empty rather than
            // null, and a missing list parameter is an object with a null PrinterKey.
            Assert.Empty(config.GetParameters());
            Assert.Empty(config.GetPrintSettings());
            Assert.Empty(config.GetDataListByDataSourceMapping("SQL"));
            Assert.Null(config.GetDataListParam("list.dat").PrinterKey);

            config.SaveDataSourceMapping("SQL", new List<string> { "a.dat", "b.dat" });
            config.SaveDataSourceMapping("CSV", new List<string> { "a.dat" });
            // Saving SQL again replaces its whole list: a.dat and b.dat go, and c.dat comes.
            config.SaveDataSourceMapping("SQL", new List<string> { "c.dat" });
            Assert.Equal(new[] { "c.dat" }, config.GetDataListByDataSourceMapping("SQL"));
            // Read from the list side, a.dat now belongs only to CSV and c.dat only to SQL.
            Assert.Equal(new[] { "CSV", "SQL" }, config.GetDataSourceByDataListMapping("a.dat").Concat(config.GetDataSourceByDataListMapping("c.dat")));

            // An empty list saved for a.dat unlinks it from the sources, which leaves CSV with
            // nothing.
            config.SaveDataListMapping("a.dat", new List<string>());
            Assert.Empty(config.GetDataListByDataSourceMapping("CSV"));

            config.SaveDataListParam("a.dat", new DataListParam("Quai", "colis.dat"));
            config.SaveDataListParam("b.dat", new DataListParam("Atelier", "article.dat"));
            // Each list keeps its own printer and label pair; saving b.dat leaves a.dat's pair
            // unchanged.
            Assert.Equal("colis.dat", config.GetDataListParam("a.dat").LabelKey);
        }

        [Fact]
        public void SavingASourceBlanksTheFieldsOfOtherTypesAndKeepsOneDefault()
        {
            var data = _service.DataManager;
            // Each source fills in fields that belong to other types; saving keeps only the fields
            // of the source's own type.
            data.SaveDataSource(new DsConfig { Title = "SQL", DsType = DataSourceType.SqlServer, DbServerName = "srv", DbName = "db", FolderPath = "f", File1 = "x", ColumnDelimeter = ";", IsDefault = true });
            data.SaveDataSource(new DsConfig { Title = "CSV", DsType = DataSourceType.Csv, DbServerName = "srv", DbName = "db", File1 = "x", UserName = "u", Password = "p", FolderPath = "f", IsDefault = true });
            data.SaveDataSource(new DsConfig { Title = "SAGE", DsType = DataSourceType.OdbcSage, DbServerName = "srv", FolderPath = "f", ColumnDelimeter = ";", File1 = "x" });

            var sources = data.GetDataSources();
            var sql = sources.Single(o => o.Title == "SQL");
            var csv = sources.Single(o => o.Title == "CSV");
            var sage = sources.Single(o => o.Title == "SAGE");
            // SQL Server keeps the server and database, and loses the folder, file and delimiter.
            Assert.Equal(new[] { "", "", "", "srv", "db" }, new[] { sql.FolderPath, sql.File1, sql.ColumnDelimeter, sql.DbServerName, sql.DbName });
            // CSV keeps its folder, and loses the server, database, file and credential fields.
            Assert.Equal(new[] { "", "", "", "", "", "f" }, new[] { csv.DbServerName, csv.DbName, csv.File1, csv.UserName, csv.Password, csv.FolderPath });
            // Sage keeps File1, and loses the server and folder.
            Assert.Equal(new[] { "", "", "x" }, new[] { sage.DbServerName, sage.FolderPath, sage.File1 });
            // SQL and CSV were both saved as the default; only CSV, saved last, stays the default.
            Assert.Equal(new[] { "CSV" }, sources.Where(o => o.IsDefault).Select(o => o.Title));
        }

        [Fact]
        public void QuantityFromTheSourceBecomesAnIntegerAndCheckIsReplaced()
        {
            // The file brings its own Quantite and Check columns, and one of its quantities is not
            // a number.
            File.WriteAllText(Path.Combine(Folder, "q.csv"), "Code;Quantite;Check\nA;3;x\nB;?;y\n");
            _service.Init(new DsConfig { DsType = DataSourceType.Csv, FolderPath = Folder, ColumnDelimeter = ";", ColumntHeader = true });

            var table = _service.DataManager.GetDataRows(new DataList("Q", "", "q.csv", null));

            // No second CHECK or QUANTITE column is added: the source's own columns are reused,
            // with CHECK first.
            Assert.Equal(new[] { "CHECK", "CODE", "QUANTITE" }, table.Columns.Cast<DataColumn>().Select(o => o.ColumnName));
            Assert.Equal(typeof(int), table.Columns["QUANTITE"].DataType);
            // The text 3 becomes the integer 3, and the text ? below becomes DBNull.
            Assert.Equal(3, table.Rows[0]["QUANTITE"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["QUANTITE"]);
            // The source's x is replaced by false.
            Assert.Equal(false, table.Rows[0]["CHECK"]);
        }

        [Fact]
        public void CsvNamesDuplicateHeadersNumbersHeaderlessColumnsAndCapsRows()
        {
            // Three headers with the same name, Qty, over three data records.
            File.WriteAllText(Path.Combine(Folder, "d.csv"), "Qty;Qty;Qty\n1;2;3\n4;5;6\n7;8;9\n");
            var withHeader = new CsvService(new DsConfig { FolderPath = Folder, ColumnDelimeter = ";", ColumntHeader = true });
            // A maximum of 2 stops after two of the three records.
            var table = withHeader.GetDataTable("d.csv", new List<Parameter>(), 2);
            // The first name is kept as written; the repeats become QTY 1 and QTY 1 2.
            Assert.Equal(new[] { "Qty", "QTY 1", "QTY 1 2" }, table.Columns.Cast<DataColumn>().Select(o => o.ColumnName));
            Assert.Equal(new object[] { "1", "2", "3" }, table.Rows[0].ItemArray);
            Assert.Equal(2, table.Rows.Count);
            // The column listing gives all three names in upper case.
            Assert.Equal(new[] { "QTY", "QTY 1", "QTY 1 2" }, withHeader.GetAvailableColumns("d.csv", null).Select(o => o.Name));

            // Without a header the first record is the first row.
            var noHeader = new CsvService(new DsConfig { FolderPath = Folder, ColumnDelimeter = ";", ColumntHeader = false });
            // A maximum of 0 sets no cap, so all four records come back, the header line among
            // them.
            table = noHeader.GetDataTable("d.csv", new List<Parameter>(), 0);
            // Without a header, the columns are named COLONNE 1 to COLONNE 3.
            Assert.Equal(new[] { "COLONNE 1", "COLONNE 2", "COLONNE 3" }, table.Columns.Cast<DataColumn>().Select(o => o.ColumnName));
            Assert.Equal(new[] { "Qty", "1", "4", "7" }, table.Rows.Cast<DataRow>().Select(o => o[0]));
            Assert.Equal(new[] { "COLONNE 1", "COLONNE 2", "COLONNE 3" }, noHeader.GetAvailableColumns("d.csv", null).Select(o => o.Name));

            // A missing file is reported with a plain Exception that names the file.
            var missing = Assert.Throws<Exception>(() => noHeader.GetDataTable("absent.csv", new List<Parameter>(), 0));
            Assert.Contains("absent.csv", missing.Message);
        }

        [Fact]
        public void SqlServerRefusesWritingQueriesBeforeConnecting()
        {
            // The server name cannot be reached, so getting the expected message shows that the
            // query is refused before any connection is tried.
            var service = new SqlServerService(new DsConfig { DbServerName = "no-such-server", DbName = "db", AuthenticationType = AuthenticationType.Windows });
            // A newline between the words is caught as well as a space.
            foreach (var sql in new[] { "delete from T", "delete\nfrom T" })
            {
                Assert.Equal("La requête ne peut pas contenir INSERT/UPDATE/DELETE", Assert.Throws<Exception>(() => service.GetDataTable(sql, new List<Parameter>(), 0)).Message);
                Assert.Equal("La requête ne peut pas contenir INSERT/UPDATE/DELETE", Assert.Throws<Exception>(() => service.GetAvailableColumns(sql, new List<Parameter>())).Message);
            }
        }

        [Fact]
        public void DataFilesAreEncryptedAndReadBack()
        {
            new DataList("Secret", "Liste", "select 1", "s.dat").SerializeObject(Folder, "s.dat");

            // The title cannot be read in the written file.
            Assert.DoesNotContain("Secret", File.ReadAllText(Path.Combine(Folder, "s.dat")));
            var read = (DataList)FileHelper.DeserializeObject<DataList>(Folder, "s.dat");
            Assert.Equal(new[] { "Secret", "Liste", "select 1" }, new[] { read.Title, read.Description, read.Query });
            // A file that does not exist reads as null rather than throwing.
            Assert.Null(FileHelper.DeserializeObject<DataList>(Folder, "absent.dat"));

            var bytes = new byte[] { 1, 2, 3 };
            // Encrypt, then Decrypt with the same pass phrase and vector, gives the same bytes
            // back.
            Assert.Equal(bytes, CryptoTools.Decrypt(CryptoTools.Encrypt(bytes, CryptoTools.PassPhrase, CryptoTools.InitVectorBytesEtiqPro), CryptoTools.PassPhrase, CryptoTools.InitVectorBytesEtiqPro));
            // A type that no data file holds is refused.
            new System.Text.StringBuilder("x").SerializeObject(Folder, "other.dat");
            Assert.Throws<SerializationException>(() => FileHelper.DeserializeObject<DataList>(Folder, "other.dat"));
        }

        public class Holder
        {
            /// <summary>
            /// After comes after the dictionary, so the test shows that reading the dictionary
            /// leaves the reader at the next element.
            /// </summary>
            public SerializableStringDictionary Values { get; set; }
            public string After { get; set; }
        }

        [Fact]
        public void StringDictionaryIsReadBackUnderAPropertyName()
        {
            var serializer = new XmlSerializer(typeof(Holder));
            var text = new StringWriter();
            serializer.Serialize(text, new Holder { Values = new SerializableStringDictionary { { "a", "1" } }, After = "fin" });

            var read = (Holder)serializer.Deserialize(new StringReader(text.ToString()));

            // Both the dictionary entry and the property after it come back.
            Assert.Equal(new[] { "1", "fin" }, new[] { read.Values["a"], read.After });
        }
    }
}
