using System.ComponentModel;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Type de source de données ; la description est le libellé affiché
    /// </summary>
    public enum DataSourceType
    {
        [Description("SQL Server")]
        SqlServer,
        [Description("Fichier Sage (ODBC)")]
        OdbcSage,
        [Description("Fichiers CSV")]
        Csv,
        [Description("Source ODBC")]
        Odbc
    }
}
