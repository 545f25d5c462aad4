/*
 * Runs ODBC and Sage data sources against a SQLite file through the system's SQLite ODBC driver.
 * The static constructor writes a private odbcinst.ini and points the unixODBC variables at it
 * before any connection is opened. The instance constructor builds a three-row ARTICLE table in
 * the per-test folder and saves a FAMILLE parameter. Each test then either rewrites odbc.ini
 * itself or lets the Sage source write it, and the queries use @Name placeholders that the service
 * fills from the saved parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EtiqPro.BL.Service;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using Xunit;

namespace EtiqPro.Tests
{
    /// <summary>
    /// ODBC and Sage sources on the SQLite ODBC driver. unixODBC reads its ini paths once a
    /// process, so one folder serves every test: odbcinst.ini names the SQLite driver under its
    /// own name and under the Sage driver name the program asks for.
    /// </summary>
    public class OdbcTests : TestData
    {
        /// <summary>
        /// The folder is fixed and lies outside the per-test folder, because the ODBC variables set
        /// below point at it for the whole process.
        /// </summary>
        private static readonly string OdbcFolder = Path.Combine(Path.GetTempPath(), "etiq-tests-odbc");
        private readonly BLService _service = new BLService();
        private readonly string _database;

        static OdbcTests()
        {
            Directory.CreateDirectory(OdbcFolder);
            // Takes the driver library path from the Driver= line of the system file's [SQLite3]
            // section; [^\[] keeps the match from running into the next section.
            var driver = Regex.Match(File.ReadAllText("/etc/odbcinst.ini"), @"\[SQLite3\][^\[]*?Driver=(.*)").Groups[1].Value.Trim();
            var sageDriver = EnumHelper.GetDescription(SageFileType.SageImmobilisations100DriverName);
            // Both sections name the same library, so a DSN that asks for the Sage driver name
            // opens SQLite.
            File.WriteAllText(Path.Combine(OdbcFolder, "odbcinst.ini"), string.Format("[SQLite3]\nDriver={0}\n\n[{1}]\nDriver={0}\n", driver, sageDriver));
            // These are set in the static constructor, which runs before the first test's
            // constructor opens a connection.
            Environment.SetEnvironmentVariable("ODBCSYSINI", OdbcFolder);
            Environment.SetEnvironmentVariable("ODBCINI", Path.Combine(OdbcFolder, "odbc.ini"));
        }

        public OdbcTests()
        {
            _database = Path.Combine(Folder, "stock.db");
            // A DSN-less connection, so the table exists before any odbc.ini is written.
            using (var conn = new OdbcConnection("Driver=SQLite3;Database=" + _database))
            {
                conn.Open();
                // Two VIS rows, V1 and V2, and one ECROU row, E1.
                foreach (var sql in new[] { "create table ARTICLE (CODE text, QTE integer, FAMILLE text)", "insert into ARTICLE values ('V1', 10, 'VIS')", "insert into ARTICLE values ('E1', 5, 'ECROU')", "insert into ARTICLE values ('V2', 3, 'VIS')" })
                {
                    using (var command = new OdbcCommand(sql, conn))
                        command.ExecuteNonQuery();
                }
            }
            // @FAMILLE in the queries is bound to this saved value, VIS.
            _service.ConfigManager.SaveParameters(new List<Parameter> { new Parameter("FAMILLE", "Famille", "VIS", ParameterType.TypeString) });
        }

        [Fact]
        public void OdbcSourceRunsAQueryWithAParameter()
        {
            // Rewritten in each test so that the DSN STOCK names this test's database file.
            File.WriteAllText(Path.Combine(OdbcFolder, "odbc.ini"), "[STOCK]\nDriver=SQLite3\nDatabase=" + _database + "\n");
            var list = new DataList("Vis", "", "select CODE, QTE from ARTICLE where FAMILLE = @FAMILLE order by CODE", null);
            // For an ODBC source, DbName holds the DSN name.
            _service.Init(new DsConfig { DsType = DataSourceType.Odbc, DbName = "STOCK", UserName = "", Password = "" });

            Assert.True(_service.DataManager.TestDataSourceConnection(null));
            var rows = _service.DataManager.GetDataRows(list);
            Assert.Equal(new[] { "V1", "V2" }, rows.Rows.Cast<System.Data.DataRow>().Select(o => o["CODE"]));
            var columns = _service.DataManager.GetAvailableColumns(list);
            Assert.Equal(new[] { "CODE", "QTE" }, columns.Select(o => o.Name));
            // QTE, declared as integer, is reported as TypeInteger, and the columns keep the order
            // of the select.
            Assert.Equal(ParameterType.TypeInteger, columns[1].DataType);

            // Bound in the order of the text, once per use, a name apart from a longer one it
            // begins; a join's second CODE is numbered.
            _service.ConfigManager.SaveParameters(new List<Parameter> { new Parameter("FAMILLE", "Famille", "VIS", ParameterType.TypeString), new Parameter("FAMILLE_B", "Autre", "ECROU", ParameterType.TypeString) });
            // Worked through: @FAMILLE_B is ECROU, so b is E1; a.FAMILLE = VIS gives V1 and V2,
            // and a.CODE = 'VIS' matches nothing. The result is V1 E1 and V2 E1.
            var pairs = _service.DataManager.GetDataRows(new DataList("Paires", "", "select a.CODE, b.CODE from ARTICLE a join ARTICLE b on b.FAMILLE = @FAMILLE_B where a.FAMILLE = @FAMILLE or a.CODE = @FAMILLE order by a.CODE", null));
            Assert.Equal(new[] { "V1 E1", "V2 E1" }, pairs.Rows.Cast<System.Data.DataRow>().Select(o => o["CODE"] + " " + o["CODE 1"]));
        }

        [Fact]
        public void SageSourceWritesItsDsnFromTheFilesAndQueries()
        {
            // Immobilisations passes File2 then File1: the DSN's database is File2.
            var config = new DsConfig { DsType = DataSourceType.OdbcSage, SageType = SageFileType.SageImmobilisations100DriverName, File1 = "compta.mae", File2 = _database, UserName = "u", Password = "p" };
            // Init writes the Sage DSN into the odbc.ini that ODBCINI names; the Sage driver name
            // resolves to SQLite through odbcinst.ini.
            _service.Init(config);

            var rows = _service.DataManager.GetDataRows(new DataList("Vis", "", "select CODE from ARTICLE where FAMILLE = @FAMILLE order by CODE", null), 0, false);

            Assert.Equal(new[] { "V1", "V2" }, rows.Rows.Cast<System.Data.DataRow>().Select(o => o["CODE"]));
            var pairs = _service.DataManager.GetDataRows(new DataList("Paires", "", "select a.CODE, b.CODE from ARTICLE a join ARTICLE b on a.CODE = b.CODE where a.FAMILLE = @FAMILLE order by a.CODE", null), 0, false);
            // Joined on equal codes, each row pairs with itself; the second CODE column again
            // comes back as CODE 1.
            Assert.Equal(new[] { "V1 V1", "V2 V2" }, pairs.Rows.Cast<System.Data.DataRow>().Select(o => o["CODE"] + " " + o["CODE 1"]));
            // Spaces are removed so that the check holds whether the file writes Database= with or
            // without spaces around the equals sign.
            Assert.Contains("Database=" + _database, File.ReadAllText(Path.Combine(OdbcFolder, "odbc.ini")).Replace(" ", ""));
        }
    }
}
