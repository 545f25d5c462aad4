/*
 * Declares the data service: data sources with a connection test, the data lists of a source, and
 * their rows and columns. Init hands it the data access service of the chosen source; BLService
 * swaps that service on Init and clears it with null on ClearAll.
 */
using System.Collections.Generic;
using System.Data;
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using EtiqPro.DAL;

namespace EtiqPro.BL.Interface
{
    /// <summary>
    /// Sources de données, listes de données et lecture des lignes
    /// </summary>
    public interface IDataManager
    {
        void Init(IDALService service);

        List<DsConfig> GetDataSources();
        void SaveDataSource(DsConfig config);
        void DeleteDataSource(DsConfig config);
        bool TestDataSourceConnection(DsConfig config);
        DataTable GetDataRows(DataList dataList);
        DataTable GetDataRows(DataList dataList, int rowNumber, bool withCheckColumn);

        List<DataList> GetDataLists(DsConfig config);
        DataList GetDataListByFilename(string filename);
        void SaveDataList(DataList list);
        void DeleteDataList(DataList list);
        List<QueryColumn> GetAvailableColumns(DataList dataList);
    }
}
