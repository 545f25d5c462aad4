using System.ComponentModel;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Mode d'authentification SQL Server
    /// </summary>
    public enum AuthenticationType
    {
        [Description("Authentification Windows")]
        Windows,
        [Description("Authentification SQL Server")]
        SqlServer
    }
}
