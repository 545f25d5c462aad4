using System.Collections.Generic;
using System.Data;
using EtiqPro.Common;

namespace EtiqPro.DAL
{
    /// <summary>
    /// Accès aux données d'une source (SQL Server, ODBC, Sage, CSV)
    /// </summary>
    public interface IDALService
    {
        DataTable GetDataTable(string sql, List<Parameter> parameters, int rowNumber);
        bool TestDataSourceExists();
        List<QueryColumn> GetAvailableColumns(string sql, List<Parameter> parameters);
    }
}
