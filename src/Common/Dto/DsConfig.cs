using System;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Representation d'une source de données
    /// </summary>
    [Serializable]
    public sealed class DsConfig
    {
        public string Title { get; set; }
        /// <summary>
        /// Only the group of fields matching DsType is meaningful. SqlServerService reads
        /// AuthenticationType, DbServerName and DbName. It reads UserName and Password only when
        /// integrated security is off.
        /// </summary>
        public DataSourceType DsType { get; set; }
        public bool IsDefault { get; set; }

        //SqlServer
        public AuthenticationType AuthenticationType { get; set; }
        public string DbServerName { get; set; }
        public string DbName { get; set; }    // nom de la base SQL ou récupérer les données  
        public string UserName { get; set; }
        public string Password { get; set; }

        //TxtDataProvider  fichier txt avec entete de colonne
        public bool ColumntHeader { get; set; }
        public string ColumnDelimeter { get; set; }

        //Sage
        public string FolderPath { get; set; }
        public SageFileType SageType { get; set; }
        public string File1 { get; set; }
        public string File2 { get; set; }

        public DsConfig() { }
    }
}
