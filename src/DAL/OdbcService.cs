/*
 * Runs SQL text through System.Data.Odbc against the DSN named by DbName. It returns rows as a
 * DataTable, typed column descriptors, or a connection test result. Parameters written as @Name
 * are turned into positional ? markers. The callers scan the text for markers in order, and for
 * each one AddParameter rewrites its first remaining use and appends a matching OdbcParameter, so
 * parameter order follows the text. Each call opens its own connection and closes it in a finally
 * block that ignores close errors.
 */
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;

namespace EtiqPro.DAL
{
    public class OdbcService : IDALService
    {
        /// <summary>
        /// Supplies DbName, UserName and Password for the connection string.
        /// </summary>
        private DsConfig _config;

        public OdbcService(DsConfig config)
        {
            _config = config;
        }

        public System.Data.DataTable GetDataTable(string sql, List<Parameter> parameters, int rowNumber)
        {
            // Rows copied so far, compared with rowNumber.
            var i = 0;
            OdbcConnection conn = null;
            try
            {
                // DbName is used as the DSN name; the credentials go as uid and pwd.
                conn = new OdbcConnection(string.Format("Dsn={0};uid={1};pwd={2}", _config.DbName, _config.UserName, _config.Password));
                conn.Open();

                using (var commande = new OdbcCommand())
                {
                    var dt = new DataSet();
                    // AddParameter rewrites sql by ref, replacing each @Name with "?", so this
                    // must run before CommandText is assigned. ODBC binds "?" markers by position,
                    // so the markers are taken in the order of the text, once per use.
                    foreach (Match marker in Regex.Matches(sql, @"@\w+"))
                    {
                        // The markers come from the text as it was before the loop, so rewriting
                        // sql does not shift them. For WHERE A = @Id OR B = @Id AND C = @Type, Id
                        // is added twice and Type once, and the text becomes WHERE A = ? OR B = ?
                        // AND C = ?. Take(1) uses only the first Parameter with a given name. A
                        // marker matching no Parameter name exactly stays in the text and adds
                        // nothing.
                        parameters.Where(o => "@" + o.Name == marker.Value).Take(1).ToList().ForEach(o => AddParameter(ref sql, commande, o));
                    }

                    commande.Connection = conn;
                    commande.CommandText = sql;
                    commande.CommandType = CommandType.Text;

                    using (var sd = commande.ExecuteReader())
                    {
                        DataTable dtTemp = new DataTable();
                        // A null schema means no result set; the else branch returns the
                        // affected-row count as a one-row table.
                        var schema = sd.GetSchemaTable();
                        if (schema != null)
                        {
                            for (var iCol = 0; iCol < schema.Rows.Count; iCol++)
                            {
                                var row = schema.Rows[iCol];
                                var name = row["ColumnName"].ToString();
                                // A name met again (a join) is numbered: CODE, CODE 1, CODE 2
                                for (var iNum = 1; dtTemp.Columns.Contains(name); iNum++)
                                {
                                    name = row["ColumnName"] + " " + iNum;
                                }
                                // Columns get the schema's .NET type, so values keep their type
                                // when copied.
                                var column = new DataColumn(name, (Type)row["DataType"]);
                                dtTemp.Columns.Add(column);
                            }

                            dt.Tables.Add(dtTemp);

                            while (sd.Read())
                            {
                                // Zero or less means no limit; with rowNumber 2, the third Read
                                // breaks before copying.
                                if(i >= rowNumber && rowNumber > 0)
                                {
                                   break;
                                }

                                var dr = dtTemp.NewRow();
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
                            // For a DELETE that removed 4 rows, this returns one column, Ligne(s)
                            // affectée(s), with one row holding 4.
                            var column = new DataColumn("Ligne(s) affectée(s)");
                            dtTemp.Columns.Add(column);
                            dt.Tables.Add(dtTemp);
                            var dr = dtTemp.NewRow();
                            dr[0] = sd.RecordsAffected;
                            dtTemp.Rows.Add(dr);
                        }
                    }

                    if(dt != null && dt.Tables.Count > 0)
                    {
                        // Either branch has added one table, which is returned.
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
                // Rethrown unchanged after the finally block has closed the connection.
                throw;
            }
            finally
            {
                try
                {
                    // conn is still null if the OdbcConnection constructor threw; the error from
                    // conn.State is then swallowed here, as are close errors, so the original
                    // exception propagates.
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
            OdbcConnection conn = null;
            try
            {
                conn = new OdbcConnection(string.Format("Dsn={0};uid={1};pwd={2}", _config.DbName, _config.UserName, _config.Password));
                // Success means the DSN resolved and the credentials were accepted.
                conn.Open();
                return true;
            }
            catch (System.Exception)
            {
                // Any exception, whatever its cause, gives false with no detail.
                return false;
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

        /// <summary>
        /// Méthode retournant la liste des colonnes disponible
        /// </summary>
        public List<QueryColumn> GetAvailableColumns(string sql, List<Parameter> parameters)
        {
            var listColumn = new List<QueryColumn>();
            OdbcConnection conn = null;
            try
            {
                conn = new OdbcConnection(string.Format("Dsn={0};uid={1};pwd={2}", _config.DbName, _config.UserName, _config.Password));
                conn.Open();

                using (var commande = new OdbcCommand())
                {
                    var dt = new DataSet();

                    // Bound first, as in GetDataTable: AddParameter rewrites each @Name to "?".
                    foreach (Match marker in Regex.Matches(sql, @"@\w+"))
                    {
                        parameters.Where(o => "@" + o.Name == marker.Value).Take(1).ToList().ForEach(o => AddParameter(ref sql, commande, o));
                    }

                    commande.Connection = conn;
                    commande.CommandText = sql;
                    commande.CommandType = CommandType.Text;

                    // The query runs in full, but only its schema is read and no rows are fetched.
                    using (var sd = commande.ExecuteReader())
                    {
                        var schema = sd.GetSchemaTable();
                        // Without a result set, the list comes back empty.
                        if (schema != null)
                        {
                            for (var i = 0; i < schema.Rows.Count; i++)
                            {
                                var row = schema.Rows[i];
                                // Unlike GetDataTable, duplicate names are not numbered, so a join
                                // can report the same name twice.
                                var name = row["ColumnName"].ToString();
                                var column = new DataColumn(name, (Type)row["DataType"]);
                                var type = ParameterType.TypeString;

                                // byte and the signed and unsigned integer types all map to
                                // TypeInteger, float, Double and decimal map to TypeDecimal, and
                                // every type not listed falls back to TypeString.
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

                                // Names are reported upper-cased, so Libelle becomes LIBELLE
                                // whatever case the driver returned.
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

        #region Méthodes privées

        /// <summary>
        /// Méthode permettant de rajouter dynamiquement des paramètres à la requête
        /// </summary>
        private void AddParameter(ref string sql, OdbcCommand commande, Parameter param)
        {
            // Built the same way as the markers found by the callers, so a marker @Id matches a
            // Parameter named Id.
            var paramName = "@" + param.Name;

            //Rajout des paramètres
            if (!sql.Contains(paramName))
            {
                // Nothing is replaced or added for a name that does not appear in the text.
                return;
            }

            //Replace du nom par ? (the first use left of this name, not a longer name it begins)
            sql = new Regex(Regex.Escape(paramName) + @"\b").Replace(sql, "?", 1);

            // The OdbcType only sets how the value is sent. The name given to OdbcParameter plays
            // no part in binding, since ODBC binds ? markers by position.
            switch (param.DataType)
            {
                case Common.Dto.ParameterType.TypeString:
                    commande.Parameters.Add(new OdbcParameter(paramName, OdbcType.VarChar));
                    break;

                case Common.Dto.ParameterType.TypeDate:
                    commande.Parameters.Add(new OdbcParameter(paramName, OdbcType.SmallDateTime));
                    break;

                case Common.Dto.ParameterType.TypeInteger:
                    commande.Parameters.Add(new OdbcParameter(paramName, OdbcType.Int));
                    break;

                case Common.Dto.ParameterType.TypeDecimal:
                    commande.Parameters.Add(new OdbcParameter(paramName, OdbcType.Numeric));
                    break;

                case Common.Dto.ParameterType.TypeBool:
                    // Booleans are sent as SmallInt.
                    commande.Parameters.Add(new OdbcParameter(paramName, OdbcType.SmallInt));
                    break;

                default:
                    // Any other DataType adds no parameter and skips the value assignment below.
                    return;
            }
            // The value goes to the parameter just added: a name used twice is added twice.
            commande.Parameters[commande.Parameters.Count - 1].Value = param.Value;
        }
        #endregion
    }
}
