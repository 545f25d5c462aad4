using System.ComponentModel;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Type de fichier Sage ; la description est le nom du pilote ODBC utilisé pour le DSN
    /// </summary>
    public enum SageFileType
    {
        [Description("SAGE Gestion commerciale 100")]
        SageGestionCommerciale100DriverName,
        [Description("SAGE Comptabilité 100")]
        SageComptabilite100DriverName,
        [Description("SAGE Immobilisations 100")]
        SageImmobilisations100DriverName
    }
}
