/*
 * Manages data sources, data lists and the table data read through them. Data-source configs are
 * kept in one serialized dictionary keyed by Title, and each data list is a separate .dat file in
 * the data-list folder. The BL service gives access to the config manager, which supplies mappings
 * and query parameters. The DAL service must be supplied through Init before any method that
 * queries data is called, or those methods throw or return false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.IO;

using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.DAL;


namespace EtiqPro.BL.Service
{
    public class DataService : IDataManager
    {
        private IBLService _service;
        /// <summary>
        /// Remains null until Init is called, because the constructor only receives the BL service.
        /// </summary>
        private IDALService _dalService;

        public DataService(IBLService service)
        {
            _service = service;
        }

        public void Init(IDALService service)
        {
            _dalService = service;
        }

        #region DataSource

        /// <summary>
        /// Returns the stored configs with the default entries first, then ordered by Title. A
        /// missing or unreadable file gives an empty list.
        /// </summary>
        public List<DsConfig> GetDataSources()
        {
            try
            {
                var lst = (Dictionary<String, DsConfig>)FileHelper.DeserializeObject<Dictionary<String, DsConfig>>(FileHelper.GetDataPath(), "dsconfig.dat");
                if(lst == null)
                    return new List<DsConfig>();
                return lst.Values.OrderByDescending(o => o.IsDefault).ThenBy(o => o.Title).ToList();
            }
            catch (Exception)
            {
                return new List<DsConfig>();
            }
        }

        /// <summary>
        /// Blanks the fields that do not apply to the chosen source type before saving. A SqlServer
        /// source keeps only its database fields, an OdbcSage source keeps its file and credential
        /// fields, and a CSV source keeps its delimiter and folder. Other types keep every field.
        /// </summary>
        public void SaveDataSource(DsConfig config)
        {
            switch (config.DsType)
            {
                case DataSourceType.SqlServer:
                    config.ColumnDelimeter = String.Empty;
                    config.File1 = String.Empty;
                    config.File2 = String.Empty;
                    config.FolderPath = String.Empty;
                    break;
                case DataSourceType.OdbcSage:
                    config.ColumnDelimeter = String.Empty;
                    config.FolderPath = String.Empty;
                    config.DbName = String.Empty;
                    config.DbServerName = String.Empty;
                    break;
                case DataSourceType.Csv:
                    config.DbName = String.Empty;
                    config.DbServerName = String.Empty;
                    config.File1 = String.Empty;
                    config.File2 = String.Empty;
                    config.UserName = String.Empty;
                    config.Password = String.Empty;
                    break;
            }
            var dict = (Dictionary<String, DsConfig>)FileHelper.DeserializeObject<Dictionary<String, DsConfig>>(FileHelper.GetDataPath(), "dsconfig.dat") ?? new Dictionary<String, DsConfig>();
            // Only one config may be the default, so saving a default config clears the flag on
            // every stored one first.
            if (config.IsDefault)
            {
                dict.Values.ToList().ForEach(o => o.IsDefault = false);
            }
            // Entries are keyed by Title, so saving with a changed Title adds a second entry and
            // leaves the old one in place.
            if (!dict.ContainsKey(config.Title))
            {
                dict.Add(config.Title, null);
            }
            dict[config.Title] = config;
            FileHelper.SerializeObject(dict, FileHelper.GetDataPath(), "dsconfig.dat");
        }

        public void DeleteDataSource(DsConfig config)
        {
            var dict = (Dictionary<String, DsConfig>)FileHelper.DeserializeObject<Dictionary<String, DsConfig>>(FileHelper.GetDataPath(), "dsconfig.dat") ?? new Dictionary<String, DsConfig>();
            if(!dict.ContainsKey(config.Title))
                return;
            dict.Remove(config.Title);
            FileHelper.SerializeObject(dict, FileHelper.GetDataPath(), "dsconfig.dat");
            // Saving an empty mapping list removes every data-list pair for this source title from
            // the mapping file.
            _service.ConfigManager.SaveDataSourceMapping(config.Title,new List<String>());
        }

        /// <summary>
        /// Any failure, including a missing DAL service, is reported as false. The config argument
        /// is not passed to the DAL.
        /// </summary>
        public bool TestDataSourceConnection(DsConfig config)
        {
            try
            {
                if (_dalService == null)
                    throw new Exception("Le service n'a pas été initialisé !");
                return _dalService.TestDataSourceExists();
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Reads with a row number of 0 and adds the check column.
        /// </summary>
        public DataTable GetDataRows(DataList dataList)
        {
            return GetDataRows(dataList, 0, true);
        }

        /// <summary>
        /// Returns the query result with column names in upper case, an Int32 QUANTITE column and,
        /// if asked for, a fresh Boolean CHECK column. For example, the columns Ref and Qte become
        /// CHECK, QUANTITE, REF, QTE, because each added column is moved to position 0. It returns
        /// null when the DAL returns no table.
        /// </summary>
        public DataTable GetDataRows(DataList dataList, int rowNumber, bool withCheckColumn)
        {
            if (_dalService == null)
                throw new Exception("Le service n'a pas été initialisé !");
            // Demo mode always caps the request at 5 rows, whatever the caller passed.
            if (ProgramHelper.Instance.IsDemo)
                rowNumber = 5;
            var table = _dalService.GetDataTable(dataList.Query, _service.ConfigManager.GetParameters(), rowNumber);
            if(table == null)
                return null;
            bool foundQuantity = false;
            bool foundCheck = false;
            // Column names are upper-cased first so the searches for QUANTITE and CHECK ignore
            // case.
            foreach (DataColumn column in table.Columns)
            {
                column.ColumnName = column.ColumnName.ToUpper();
                if (column.ColumnName == "QUANTITE")
                {
                    foundQuantity = true;
                }
                else if (column.ColumnName == "CHECK")
                {
                    foundCheck = true;
                }
            }
            if (!foundQuantity)
            {
                DataColumn dc = new DataColumn("QUANTITE", Type.GetType("System.Int32"));
                dc.DefaultValue = 0;
                table.Columns.Add(dc);
                dc.SetOrdinal(0);
            }
            else
            {
                // An existing QUANTITE column is rebuilt as Int32. A value that cannot be
                // converted is left empty rather than raising an error.
                ChangeDataTableColumnDataType(table, "QUANTITE", Type.GetType("System.Int32"));
            }
            if (withCheckColumn)
            {
                if (foundCheck)
                {
                    // Any CHECK column the query itself returns is dropped, so the added one
                    // always starts as false with type Boolean.
                    table.Columns.Remove("CHECK");
                }
                DataColumn dcCheck = new DataColumn("CHECK", Type.GetType("System.Boolean"));
                dcCheck.DefaultValue = false;
                table.Columns.Add(dcCheck);
                dcCheck.SetOrdinal(0);
            }
            return table;
        }

        

        #endregion

        #region DataList

        /// <summary>
        /// Loads every readable .dat file in the data-list folder. When config is not null, only
        /// the lists whose Key appears in that source's mapping are kept. Files that fail to
        /// deserialize are skipped, and the result is sorted by Title.
        /// </summary>
        public List<DataList> GetDataLists(DsConfig config)
        {
            if(_service == null)
                throw new Exception("Le service n'a pas été initialisé !");
            var lst = new List<DataList>();
            List<String> mapping = null;
            if (config != null)
            {
                mapping = _service.ConfigManager.GetDataListByDataSourceMapping(config.Title);
            }
            if (Directory.Exists(FileHelper.GetDataListPath()))
            {
                DirectoryInfo di = new DirectoryInfo(FileHelper.GetDataListPath());
                foreach (FileInfo file in di.GetFiles())
                {
                    // The extension is compared in upper case, so both .dat and .DAT files are
                    // read.
                    if (file.Extension.ToUpper() == ".DAT")
                    {
                        try
                        {
                            // Filename is set from the file on disk so that SaveDataList and
                            // DeleteDataList later point at this same file.
                            var dl = (DataList)FileHelper.DeserializeObject<DataList>(FileHelper.GetDataListPath(), file.Name);
                            dl.Filename = file.Name;
                            if (config != null)
                            {
                                if (mapping.Contains(dl.Key))
                                {
                                    lst.Add(dl);
                                }
                            }
                            else
                            {
                                lst.Add(dl);
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        
                    }
                }
            }
            return lst.OrderBy(o=>o.Title).ToList();
        }

        /// <summary>
        /// Returns null if the file cannot be read or gives no object, and also returns null when
        /// the folder does not exist.
        /// </summary>
        public DataList GetDataListByFilename(string filename)
        {
            if(_service == null)
                throw new Exception("Le service n'a pas été initialisé !");
            DataList dl = null;
            if (Directory.Exists(FileHelper.GetDataListPath()))
            {
                try
                {
                    dl = (DataList)FileHelper.DeserializeObject<DataList>(FileHelper.GetDataListPath(), filename);
                    dl.Filename = filename;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return dl;
        }

        /// <summary>
        /// A list with no file name gets a random base name with .dat added, which GetDataLists
        /// accepts. The name is stored on the list, so later saves overwrite the same file.
        /// </summary>
        public void SaveDataList(DataList list)
        {
            if(String.IsNullOrEmpty(list.Filename))
                list.Filename = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".dat";
            FileHelper.SerializeObject(list, FileHelper.GetDataListPath(), list.Filename);
        }

        /// <summary>
        /// Deletes only the file. A list with no file name, or one whose file is already gone, is
        /// ignored.
        /// </summary>
        public void DeleteDataList(DataList list)
        {
            if(String.IsNullOrEmpty(list.Filename))
                return;
            var path = Path.Combine(FileHelper.GetDataListPath(), list.Filename);
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Passes the query and the current parameters to the DAL, and throws if Init has not been
        /// called.
        /// </summary>
        public List<QueryColumn> GetAvailableColumns(DataList dataList)
        {
            if (_dalService == null)
                throw new Exception("Le service n'a pas été initialisé !");
            return _dalService.GetAvailableColumns(dataList.Query, _service.ConfigManager.GetParameters());
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Changes a column's type by building a replacement column. It returns false if the column
        /// is missing or the rebuild fails, and true if the type already matches or the rebuild
        /// succeeds.
        /// </summary>
        private bool ChangeDataTableColumnDataType(DataTable i_dtTable, string i_sColumnName, Type i_oNewType)
        {
            if (!i_dtTable.Columns.Contains(i_sColumnName)) return false;

            DataColumn clmSource = i_dtTable.Columns[i_sColumnName];
            if (clmSource.DataType == i_oNewType) return true;

            try
            {
                // A temporary name is used so the new column can exist next to the source column
                // until the values have been copied.
                DataColumn clmNEWTypeColumn = new DataColumn("$temporary^", i_oNewType);
                i_dtTable.Columns.Add(clmNEWTypeColumn);

                // The new column takes the source's index and pushes the source one place right,
                // so after the source is removed the rebuilt column keeps its original position.
                clmNEWTypeColumn.SetOrdinal(i_dtTable.Columns.IndexOf(clmSource));

                foreach (DataRow drRowToConvert in i_dtTable.Rows)
                {
                    try
                    {
                        // A value that cannot be converted leaves the new cell empty. For example,
                        // "3" becomes 3, while "abc" or an empty value stays empty in the new
                        // column.
                        drRowToConvert["$temporary^"] = Convert.ChangeType(drRowToConvert[i_sColumnName], i_oNewType);
                    }
                    catch
                    {
                    }
                }
                // The source column must be removed before the rename, or the name would clash.
                i_dtTable.Columns.Remove(i_sColumnName);
                clmNEWTypeColumn.ColumnName = i_sColumnName;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
