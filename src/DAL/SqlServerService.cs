using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using EtiqPro.Common;
using EtiqPro.Common.Dto;

namespace EtiqPro.DAL
{
    /// <summary>
    /// Reads data from the SQL Server database described by the DsConfig. Every method opens its
    /// own connection and closes it before returning.
    /// </summary>
    public class SqlServerService : IDALService
    {
        private DsConfig _config;

        public SqlServerService(DsConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Retourne un DataTable Pour Ne pas dépasser une certaine valeur rowNumber passer 0
        /// </summary>
        /// <param name="sql">requête sql</param>
        /// <param name="parameters">Liste de parameter</param>
        /// <param name="rowNumber">Nombre maximal de lignes à retourner, passer 0 pour pas de limitation</param>
        /// <returns></returns>
        public DataTable GetDataTable(string sql, List<Parameter> parameters, int rowNumber)
        {
            // on ne veut que des 'SELECT' , pas d'insert/update/delete
            var up = sql.ToUpper();
            // This is a substring test on the upper-cased text. Any INSERT, UPDATE or DELETE
            // followed by white space is rejected wherever it appears, including inside literals
            // or names such as LAST_UPDATE. Any other statement is rolled back below.
            if (Regex.IsMatch(up, @"(INSERT|UPDATE|DELETE)\s"))
            {
                throw new Exception("La requête ne peut pas contenir INSERT/UPDATE/DELETE");
            }

            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(GetConnectionString());
                connection.Open();
                if (connection != null)
                {
                    var dt = new DataTable();
                    var comm = connection.CreateCommand();
                    comm.CommandText = sql;
                    // Rolled back once read: whatever the text runs, no change is kept
                    comm.Transaction = connection.BeginTransaction();

                    //Ajout des parametres dynamiques
                    parameters.ForEach((o) =>
                                           {
                                               AddParameter(sql, comm, o);
                                           });
                    var adap = new SqlDataAdapter(comm);
                    // A rowNumber of 0 loads every row. Otherwise Fill(0, rowNumber, dt) loads at
                    // most rowNumber rows starting from the first one.
                    if (rowNumber == 0)
                    {
                        adap.Fill(dt);
                    }
                    else
                    {
                        //Si on souhaite retourner qu'un nombre maximum de résultats:
                        adap.Fill(0, rowNumber, dt);
                    }
                    comm.Transaction.Rollback();
                    // The finally block still runs after this return, so the connection is closed
                    // before the caller gets the table. The DataTable does not need the connection
                    // afterwards.
                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Errors from closing are swallowed so they cannot replace an exception already
                // thrown in the try block.
                try
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                catch (Exception)
                {

                }

            }
            return null;
        }

        /// <summary>
        /// Controle de l'existence de la source de données définie dans la configuration de l'application
        /// </summary>
        /// <returns></returns>
        public bool TestDataSourceExists()
        {
            var sql = "select * from master.dbo.sysdatabases where name = @dbName";
            var returnVal = false;
            // The connection string sets Initial Catalog to DbName. A missing database, an
            // unreachable server or a refused login all end in the catch and return false instead
            // of throwing.
            var connection = new SqlConnection(GetConnectionString());
            var sqlCmd = connection.CreateCommand();
            sqlCmd.CommandText = sql;
            sqlCmd.Parameters.Add(new SqlParameter("@dbName", SqlDbType.NVarChar));
            sqlCmd.Parameters["@dbName"].Value = _config.DbName;

            try
            {
                connection.Open();
                // This is true when at least one database on the server has exactly this name.
                returnVal = sqlCmd.ExecuteReader().HasRows;
                connection.Close();
            }
            catch (Exception)
            {
                returnVal = false;
                try
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                catch (Exception)
                {

                }
            }

            if (returnVal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Retourne la liste des colonnes définies par la requête Sql passée en paramètre
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<QueryColumn> GetAvailableColumns(string sql, List<Parameter> parameters)
        {
            var returnValue = new List<QueryColumn>();

            // on ne veut que des 'SELECT' , pas d'insert/update/delete
            var up = sql.ToUpper();
            if (Regex.IsMatch(up, @"(INSERT|UPDATE|DELETE)\s"))
            {
                throw new Exception("La requête ne peut pas contenir INSERT/UPDATE/DELETE");
            }


            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(GetConnectionString());
                connection.Open();
                if (connection != null)
                {
                    DataTable dataSource = null;

                    // create the DataReader to retrieve data
                    var comm = connection.CreateCommand();
                    comm.CommandText = sql;
                    // Rolled back once read, as in GetDataTable
                    comm.Transaction = connection.BeginTransaction();

                    //Ajout des parametres
                    parameters.ForEach((o) =>
                                           {
                                               AddParameter(sql, comm, o);
                                           });

                    // SchemaOnly asks only for column metadata, so no rows are read. The
                    // parameters are still added because the query text refers to them.
                    using (var reader = comm.ExecuteReader(CommandBehavior.SchemaOnly))
                    {
                        dataSource = reader.GetSchemaTable();
                    }
                    comm.Transaction.Rollback();

                    if (dataSource != null)
                    {
                        for (var i = 0; i < dataSource.Rows.Count; i++)
                        {
                            var row = dataSource.Rows[i];

                            var colName = row["ColumnName"].ToString();
                            // This DataColumn is built only to read the column type and is not
                            // kept.
                            var column = new DataColumn(colName, (Type)row["DataType"]);

                            var p = ParameterType.TypeString;

                            // SQL real columns arrive as float and SQL float columns arrive as
                            // double: both are TypeDecimal. Types not listed, such as string, Guid
                            // or byte[], stay TypeString.
                            if (column.DataType == typeof(byte)
                                || column.DataType == typeof(short)
                                || column.DataType == typeof(int)
                                || column.DataType == typeof(long)
                                || column.DataType == typeof(UInt16)
                                || column.DataType == typeof(UInt32)
                                || column.DataType == typeof(UInt64))
                            {
                                p = ParameterType.TypeInteger;
                            }
                            else if (column.DataType == typeof(float)
                                || column.DataType == typeof(double)
                                || column.DataType == typeof(decimal))
                            {
                                p = ParameterType.TypeDecimal;
                            }
                            else if (column.DataType == typeof(bool))
                            {
                                p = ParameterType.TypeBool;
                            }
                            else if (column.DataType == typeof(DateTime))
                            {
                                p = ParameterType.TypeDate;
                            }

                            // Names are upper-cased, so a column named Price is listed as PRICE.
                            returnValue.Add(new QueryColumn(colName.ToUpper(), p));
                        }
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                try
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                catch (Exception)
                {

                }
            }

            return returnValue;
        }

        private string GetConnectionString()
        {
            string returnValue;

            // Windows authentication uses integrated security with the account running the
            // application. Otherwise UserName and Password from the configuration go into the string.
            if (_config.AuthenticationType == AuthenticationType.Windows)
            {
                returnValue = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=True"
                      , _config.DbServerName
                      , _config.DbName);
            }
            else
            {
                returnValue = string.Format("Data Source={0};Initial Catalog={1};User Id = {2};Password={3};"
                     , _config.DbServerName
                     , _config.DbName
                     , _config.UserName
                     , _config.Password);
            }

            return returnValue;
        }

        private void AddParameter(string sql, SqlCommand commande, Parameter param)
        {
            // On ajoute les parametres , mais seulement present dans la requete
            // Si le parametre est absent la commande retourne une exception
            var sParam = "@" + param.Name;
            // The match is case-sensitive and by substring. A parameter named Id is therefore also
            // added when the query only contains @IdClient.
            if (!sql.Contains(sParam)) return;
            switch (param.DataType)
            {
                case ParameterType.TypeString:
                    commande.Parameters.Add(new SqlParameter(sParam, SqlDbType.VarChar));
                    break;
                case ParameterType.TypeDate:
                    // SmallDateTime keeps minute precision and a narrower range than DateTime, so
                    // seconds are lost.
                    commande.Parameters.Add(new SqlParameter(sParam, SqlDbType.SmallDateTime));
                    break;
                case ParameterType.TypeInteger:
                    commande.Parameters.Add(new SqlParameter(sParam, SqlDbType.Int));
                    break;
                case ParameterType.TypeDecimal:
                    commande.Parameters.Add(new SqlParameter(sParam, SqlDbType.Decimal));
                    break;
                case ParameterType.TypeBool:
                    commande.Parameters.Add(new SqlParameter(sParam, SqlDbType.Bit));
                    break;
                // An unrecognised type adds nothing. A query that uses such a parameter then fails
                // on the undeclared variable.
                default:
                    return;
            }

            // A null Value is treated by SqlClient as not supplied. DBNull.Value is needed to send
            // SQL NULL.
            commande.Parameters[sParam].Value = param.Value;
            return;
        }
    }
}
