/*
 * Maps a data source's type to a new data access service built from that configuration. Each call
 * makes a fresh instance, so nothing is shared between sources.
 */
using System;
using EtiqPro.Common.Dto;

namespace EtiqPro.DAL
{
    /// <summary>
    /// Crée le service d'accès aux données qui correspond au type de la source
    /// </summary>
    public sealed class DALFactory
    {
        public static readonly DALFactory Instance = new DALFactory();

        private DALFactory() { }

        public IDALService GetDALService(DsConfig config)
        {
            switch (config.DsType)
            {
                case DataSourceType.SqlServer:
                    return new SqlServerService(config);
                case DataSourceType.Odbc:
                    return new OdbcService(config);
                case DataSourceType.OdbcSage:
                    return new OdbcSageService(config);
                case DataSourceType.Csv:
                    return new CsvService(config);
                default:
                    // Reached only by a DsType value outside the four named members, such as one
                    // cast from an integer. A null config fails earlier, on config.DsType.
                    throw new NotSupportedException("Type de source inconnu : " + config.DsType);
            }
        }
    }
}
