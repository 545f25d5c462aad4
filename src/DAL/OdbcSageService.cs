/*
 * Runs SQL text against a Sage database through the Pro.Sage.Data ODBC provider. It returns rows
 * as a DataTable, typed column descriptors, or a yes/no connection test. Before connecting, each
 * public method registers a user DSN named EtiqPro for the known Sage types, pointing at the
 * configured Sage files. It then opens a SageConnection with the configured user name and
 * password. GetDataTable and GetAvailableColumns bind parameters through AddParameter, which
 * passes a parameter by its @ name only when the SQL text mentions it. Connections are closed in
 * finally blocks that swallow their own errors.
 */
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using EtiqPro.Common.Business;
using System;
using System.Collections.Generic;
using System.Data;
using Pro.Sage.Data;
using Pro.Sage.Data.Odbc;

namespace EtiqPro.DAL
{
    public class OdbcSageService : IDALService
    {
        /// <summary>
        /// Shared by all calls: SageType, File1, File2, UserName and Password are read from it.
        /// </summary>
        private DsConfig _config;

        public OdbcSageService(DsConfig config)
        {
            _config = config;
        }

        public System.Data.DataTable GetDataTable(string sql, List<Parameter> parameters, int rowNumber)
        {
            // Rows copied so far, checked against rowNumber.
            var i = 0;

            // Declared outside try so finally can reach it; if anything throws before it is
            // assigned, conn.State in finally fails inside the inner try and is swallowed, so the
            // first exception still propagates.
            SageConnection conn = null;
            try
            {
                // The DSN is registered again on every call, using the current config values.
                var sageOdbcManager = new SageOdbcDataSourceManager();
                // Comptabilité needs only File1, while Gestion commerciale and Immobilisations pass
                // File2 then File1.
                switch (_config.SageType)
                {
                    case SageFileType.SageComptabilite100DriverName:
                        sageOdbcManager.ConfigSageUserDsn(EnumHelper.GetDescription(_config.SageType), "EtiqPro", _config.File1);
                        break;

                    case SageFileType.SageGestionCommerciale100DriverName:
                    case SageFileType.SageImmobilisations100DriverName:
                        sageOdbcManager.ConfigSageUserDsn(EnumHelper.GetDescription(_config.SageType), "EtiqPro", _config.File2, _config.File1);
                        break;
                }

                // The DSN name must match the one just registered. A SageType that matches neither
                // case registers nothing, so this opens whatever DSN of that name is already
                // present.
                conn = new SageConnection(SageConnectionType.WindowsNT, string.Format("Dsn={0};uid={1};pwd={2}", "EtiqPro", _config.UserName, _config.Password));
                conn.Open();

                // The command is disposed at the end of this block; the connection is closed
                // separately in finally.
                using (var sageComm = new SageCommand(conn))
                {
                    var dt = new DataSet();
                    sageComm.CommandText = sql;
                    sageComm.CommandType = CommandType.Text;
                    // Parameters are added in list order, one entry each, and only those whose @
                    // name appears in the text; unlike the plain ODBC service, the text itself is
                    // left unchanged.
                    parameters.ForEach(o => AddParameter(sql, sageComm, o));

                    using (var sd = sageComm.ExecuteReader())
                    {
                        var dtTemp = new DataTable();
                        // A null schema means the statement returned no result set, as with an
                        // UPDATE; the else branch then reports RecordsAffected as a single row.
                        var schema = sd.GetSchemaTable();
                        if (schema != null)
                        {
                            // Each column takes its .NET type from the schema's DataType, so
                            // values read by GetValue keep their type in the table.
                            for (var iCol = 0; iCol < schema.Rows.Count; iCol++)
                            {
                                var row = schema.Rows[iCol];
                                var name = row["ColumnName"].ToString();
                                // A name met again (a join) is numbered, as in the plain ODBC service
                                for (var iNum = 1; dtTemp.Columns.Contains(name); iNum++)
                                {
                                    name = row["ColumnName"] + " " + iNum;
                                }
                                var column = new DataColumn(name, (Type)row["DataType"]);
                                dtTemp.Columns.Add(column);
                            }

                            dt.Tables.Add(dtTemp);

                            while (sd.Read())
                            {
                                // A rowNumber of zero or less reads every row; with rowNumber 10,
                                // the eleventh Read stops the loop before anything is copied.
                                if (i >= rowNumber && rowNumber > 0)
                                {
                                    break;
                                }

                                var dr = dtTemp.NewRow();
                                // Fields are copied by position, so field iCol lands in the column
                                // built from schema row iCol.
                                for (var iCol = 0; iCol < sd.FieldCount; iCol++)
                                {
                                    dr[iCol] = sd.GetValue(iCol);
                                }

                                dtTemp.Rows.Add(dr);

                                i++;
                            }
                        }
                        else
                        {
                            // Non-query case: one untyped column holding the affected-row count,
                            // for example 3 for an UPDATE that touched three rows.
                            var column = new DataColumn("Ligne(s) affectée(s)");
                            dtTemp.Columns.Add(column);
                            dt.Tables.Add(dtTemp);
                            var dr = dtTemp.NewRow();
                            dr[0] = sd.RecordsAffected;
                            dtTemp.Rows.Add(dr);
                        }
                    }

                    // Either branch has added exactly one table to the DataSet, and that table is
                    // returned.
                    if (dt != null && dt.Tables.Count > 0)
                    {
                        return dt.Tables[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (System.Exception)
            {
                // The exception is rethrown unchanged; the finally block still closes the
                // connection first.
                throw;
            }
            finally
            {
                try
                {
                    // Close errors are ignored so they never replace the exception being thrown or
                    // the value being returned.
                    if (conn.State == ConnectionState.Open) conn.Close();
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Méthode testant l'existence de la source de données
        /// </summary>
        public bool TestDataSourceExists()
        {
            SageConnection conn = null;
            try
            {
                var sageOdbcManager = new SageOdbcDataSourceManager();
                // Same DSN registration as GetDataTable, so a failure while registering also
                // reports false.
                switch (_config.SageType)
                {
                    case SageFileType.SageComptabilite100DriverName:
                        sageOdbcManager.ConfigSageUserDsn(EnumHelper.GetDescription(_config.SageType), "EtiqPro", _config.File1);
                        break;

                    case SageFileType.SageGestionCommerciale100DriverName:
                    case SageFileType.SageImmobilisations100DriverName:
                        sageOdbcManager.ConfigSageUserDsn(EnumHelper.GetDescription(_config.SageType), "EtiqPro", _config.File2, _config.File1);
                        break;
                }

                conn = new SageConnection(SageConnectionType.WindowsNT, string.Format("Dsn={0};uid={1};pwd={2}", "EtiqPro", _config.UserName, _config.Password));
                conn.Open();
                // True means only that the connection opened; no query is run.
                return true;
            }
            catch (System.Exception)
            {
                // Any failure, from DSN setup, the driver or the credentials, reports false with
                // no detail.
                return false;
            }
            finally
            {
                try
                {
                    // Also absorbs the null conn left when setup throws before the connection is
                    // created.
                    if (conn.State == ConnectionState.Open) conn.Close();
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Méthode retournant la liste des colonnes disponible
        /// </summary>
        public List<QueryColumn> GetAvailableColumns(string sql, List<Parameter> parameters)
        {
            var listColumn = new List<QueryColumn>();

            SageConnection conn = null;
            try
            {
                var sageOdbcManager = new SageOdbcDataSourceManager();
                switch (_config.SageType)
                {
                    case SageFileType.SageComptabilite100DriverName:
                        sageOdbcManager.ConfigSageUserDsn(EnumHelper.GetDescription(_config.SageType), "EtiqPro", _config.File1);
                        break;

                    case SageFileType.SageGestionCommerciale100DriverName:
                    case SageFileType.SageImmobilisations100DriverName:
                        sageOdbcManager.ConfigSageUserDsn(EnumHelper.GetDescription(_config.SageType), "EtiqPro", _config.File2, _config.File1);
                        break;
                }

                conn = new SageConnection(SageConnectionType.WindowsNT, string.Format("Dsn={0};uid={1};pwd={2}", "EtiqPro", _config.UserName, _config.Password));
                conn.Open();

                using (var sageComm = new SageCommand(conn))
                {
                    var dt = new DataSet();

                    sageComm.CommandText = sql;
                    sageComm.CommandType = CommandType.Text;
                    // Same binding as GetDataTable. The query really executes, but only its schema
                    // is read and Read is never called.
                    parameters.ForEach(o => AddParameter(sql, sageComm, o));

                    using (var sd = sageComm.ExecuteReader())
                    {
                        var schema = sd.GetSchemaTable();
                        // A statement without a result set leaves the list empty.
                        if (schema != null)
                        {
                            for (var i = 0; i < schema.Rows.Count; i++)
                            {
                                var row = schema.Rows[i];
                                // Names are not renumbered here as they are in GetDataTable, so a
                                // join returning two CODE columns lists CODE twice.
                                var name = row["ColumnName"].ToString();
                                var column = new DataColumn(name, (Type)row["DataType"]);
                                var type = ParameterType.TypeString;

                                // byte and the signed and unsigned integer types map to
                                // TypeInteger, float, Double and decimal to TypeDecimal. sbyte,
                                // char, string and every type not listed fall back to TypeString.
                                if (column.DataType == typeof(byte) || column.DataType == typeof(short) || column.DataType == typeof(int) || column.DataType == typeof(Int64) || column.DataType == typeof(UInt16) || column.DataType == typeof(uint) || column.DataType == typeof(UInt64))
                                {
                                    type = ParameterType.TypeInteger;
                                }
                                else if (column.DataType == typeof(float) || column.DataType == typeof(Double) || column.DataType == typeof(decimal))
                                {
                                    type = ParameterType.TypeDecimal;
                                }
                                else if (column.DataType == typeof(bool))
                                {
                                    type = ParameterType.TypeBool;
                                }
                                else if (column.DataType == typeof(DateTime))
                                {
                                    type = ParameterType.TypeDate;
                                }

                                // Names are upper-cased, so a column Libelle is reported as
                                // LIBELLE.
                                listColumn.Add(new QueryColumn(name.ToUpper(), type));
                            }
                        }
                    }
                }

                return listColumn;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                try
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                }
                catch (System.Exception) { }
            }
        }

        #region Private Methods

        /// <summary>
        /// Méthode permettant de rajouter dynamiquement des paramètres à la requête
        /// </summary>
        private void AddParameter(string sql, SageCommand commande, Parameter param)
        {
            // Built as @ plus the Parameter's Name, the form the SQL text uses to refer to it.
            var paramName = "@" + param.Name;

            //Rajout des paramètres
            if (!sql.Contains(paramName))
            {
                // A parameter the text does not mention adds no binding.
                return;
            }

            // Each DataType maps to a Sage type, with the value passed in the constructor:
            // TypeBool is sent as SmallInt and TypeDate as SmallDateTime. A DataType not listed
            // adds nothing.
            switch (param.DataType)
            {
                case Common.Dto.ParameterType.TypeString:
                    commande.Parameters.Add(new SageParameter(paramName, SageDbType.VarChar, param.Value));
                    break;

                case Common.Dto.ParameterType.TypeDate:
                    commande.Parameters.Add(new SageParameter(paramName, SageDbType.SmallDateTime, param.Value));
                    break;

                case Common.Dto.ParameterType.TypeInteger:
                    commande.Parameters.Add(new SageParameter(paramName, SageDbType.Int, param.Value));
                    break;

                case Common.Dto.ParameterType.TypeDecimal:
                    // Decimal values are sent as Numeric, as the plain ODBC service sends them.
                    commande.Parameters.Add(new SageParameter(paramName, SageDbType.Numeric, param.Value));
                    break;

                case Common.Dto.ParameterType.TypeBool:
                    commande.Parameters.Add(new SageParameter(paramName, SageDbType.SmallInt, param.Value));
                    break;
            }
        }

        #endregion
    }
}
