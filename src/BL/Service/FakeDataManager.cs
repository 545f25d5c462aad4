/*
 * Stands in for the data service at design time: one CSV source and two data lists live in memory
 * fields, and rows are generated on each call. On save, sources are matched by Title and lists by
 * Filename, so a save replaces any entry with the same key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using EtiqPro.DAL;

namespace EtiqPro.BL.Service
{
    /// <summary>
    /// Design-time IDataManager: a few sources and lists in memory, rows made up on the spot; no
    /// file or database is touched.
    /// </summary>
    public sealed class FakeDataManager : IDataManager
    {
        private List<DsConfig> _sources = new List<DsConfig>
        {
            new DsConfig { Title = "DEMO", DsType = DataSourceType.Csv, IsDefault = true, FolderPath = @"C:\CSV", ColumnDelimeter = ";", ColumntHeader = true }
        };
        private List<DataList> _lists = new List<DataList>
        {
            new DataList("Articles", "Liste des articles", "ARTICLES.CSV", "articles.dat"),
            new DataList("Fournisseurs", "Liste des fournisseurs", "FOURNISSEURS.CSV", "fournisseurs.dat")
        };

        public void Init(IDALService service) { }

        public List<DsConfig> GetDataSources() { return _sources.ToList(); }

        public void SaveDataSource(DsConfig config)
        {
            _sources.RemoveAll(o => o.Title == config.Title);
            _sources.Add(config);
        }

        public void DeleteDataSource(DsConfig config) { _sources.RemoveAll(o => o.Title == config.Title); }

        /// <summary>
        /// Reports success for any configuration.
        /// </summary>
        public bool TestDataSourceConnection(DsConfig config) { return true; }

        /// <summary>
        /// Same as asking for row 0 with the check column.
        /// </summary>
        public DataTable GetDataRows(DataList dataList) { return GetDataRows(dataList, 0, true); }

        /// <summary>
        /// Builds a fresh table on each call: an optional Boolean CHECK column, an Int32 QUANTITE
        /// column, and string CODE and LIBELLE columns, then three rows. For a list titled Articles
        /// the rows run from ART1 / Articles 1 to ART3 / Articles 3, each with quantity 0 and CHECK
        /// false when that column is present.
        /// </summary>
        public DataTable GetDataRows(DataList dataList, int rowNumber, bool withCheckColumn)
        {
            var table = new DataTable();
            if (withCheckColumn)
                table.Columns.Add("CHECK", typeof(Boolean));
            table.Columns.Add("QUANTITE", typeof(Int32));
            table.Columns.Add("CODE");
            table.Columns.Add("LIBELLE");
            for (var i = 1; i <= 3; i++)
            {
                var row = table.NewRow();
                if (withCheckColumn)
                    row["CHECK"] = false;
                row["QUANTITE"] = 0;
                row["CODE"] = "ART" + i;
                row["LIBELLE"] = dataList.Title + " " + i;
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Sorted by title on each call, so Articles comes before Fournisseurs.
        /// </summary>
        public List<DataList> GetDataLists(DsConfig config) { return _lists.OrderBy(o => o.Title).ToList(); }

        /// <summary>
        /// Null when no list has that file name.
        /// </summary>
        public DataList GetDataListByFilename(string filename) { return _lists.FirstOrDefault(o => o.Filename == filename); }

        public void SaveDataList(DataList list)
        {
            _lists.RemoveAll(o => o.Filename == list.Filename);
            _lists.Add(list);
        }

        /// <summary>
        /// Removal goes through List.Remove, so it matches by the list's equality, not by Filename
        /// as SaveDataList does.
        /// </summary>
        public void DeleteDataList(DataList list) { _lists.Remove(list); }

        public List<QueryColumn> GetAvailableColumns(DataList dataList)
        {
            return new List<QueryColumn> { new QueryColumn("CODE", ParameterType.TypeString), new QueryColumn("LIBELLE", ParameterType.TypeString) };
        }
    }
}
