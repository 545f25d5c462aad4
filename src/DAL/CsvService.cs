/*
 * Reads a delimited text file with CsvHelper, using Windows-1252 decoding, and returns it either
 * as a DataTable of string fields or as a list of column descriptors. The file is the sql
 * argument, resolved under the configured folder. Both readers take the delimiter and the header
 * setting from the shared DsConfig. They build column names from the first record: when
 * ColumntHeader is set, the header values are made unique with numeric suffixes; otherwise the
 * names are COLONNE 1, COLONNE 2 and so on. TestDataSourceExists checks the folder only, not any
 * file.
 */
using CsvHelper;
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace EtiqPro.DAL
{
    public class CsvService : IDALService
    {
        /// <summary>
        /// Settings given at construction; the methods read FolderPath, ColumnDelimeter and
        /// ColumntHeader from here.
        /// </summary>
        private DsConfig _config;

        public CsvService(DsConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Méthode permettant de retourner le résultat de la requête dans un dataTable
        /// </summary>
        public DataTable GetDataTable(string sql, List<Parameter> parameters, int rowNumber)
        {
            // Count of data rows added so far, compared with rowNumber to stop early.
            var i = 0;
            // The sql argument holds a file name relative to FolderPath, not a query; a missing
            // file throws before any reader is opened.
            if (!File.Exists(Path.Combine(_config.FolderPath, sql)))
            {
                throw new Exception("Le fichier suivant n'est pas accessible : " + Path.Combine(_config.FolderPath, sql));
            }

            var dt = new DataTable();

            // True until the first record has been turned into columns.
            var bEntete = true;
            // Field count of the first record; every later row copies exactly this many fields by
            // position.
            var iColumnNumber = 0;
            var iNum = 0;
            var nom = string.Empty;

            var csvReader = new CsvReader(new StreamReader(Path.Combine(_config.FolderPath, sql), Encoding.GetEncoding(1252)));
            csvReader.Configuration.Delimiter = _config.ColumnDelimeter;
            csvReader.Configuration.HasHeaderRecord = _config.ColumntHeader;

            while (csvReader.Read())
            {
                // The record returned by the first Read builds the columns. It is the header when
                // ColumntHeader is set; otherwise it is the first data row and is added below.
                if (bEntete)
                {
                    iColumnNumber = csvReader.Context.Record.Length;
                    // ReadHeader takes the record just read as the header, and columns come from
                    // it only when the configuration says a header exists.
                    if (_config.ColumntHeader && csvReader.ReadHeader())
                    {
                        foreach (var value in csvReader.Context.HeaderRecord)
                        {
                            nom = value;
                            iNum = 0;
                            // Each retry builds on the previous attempt, so headers Code, Code,
                            // Code give Code, CODE 1, then CODE 1 2, because the third tries CODE
                            // 1 first and finds it taken.
                            while (dt.Columns.Contains(nom))
                            {
                                iNum++;
                                nom = nom.ToUpper() + " " + iNum.ToString();
                            }

                            dt.Columns.Add(nom);
                        }
                    }
                    else
                    {
                        // Without a header, names come from the first record's field count: three
                        // fields give COLONNE 1, COLONNE 2, COLONNE 3.
                        for (var j = 0; j < iColumnNumber; j++)
                        {
                            dt.Columns.Add("COLONNE " + (j + 1).ToString());
                        }
                    }

                    //Si c'est une entête on rentre pas dedans
                    bEntete = false;
                    // A header record holds no data and is skipped; without a header the same
                    // record falls through and becomes the first row.
                    if (_config.ColumntHeader)
                    {
                        continue;
                    }
                }

                if (!bEntete)
                {
                    // A rowNumber of zero or less means no limit; with rowNumber 5, the sixth
                    // record read stops the loop before it is added.
                    if (i >= rowNumber && rowNumber > 0)
                    {
                        break;
                    }

                    var dr = dt.NewRow();

                    for (var iCol = 0; iCol < iColumnNumber; iCol++)
                    {
                        dr[iCol] = csvReader.GetField(iCol);
                    }

                    dt.Rows.Add(dr);

                    i++;
                }
            }

            // Also reached on an early break or an empty file; an empty file gives a table with no
            // columns and no rows.
            csvReader.Dispose();

            return dt;
        }


        /// <summary>
        /// Méthode testant l'existence de la source de données
        /// </summary>
        public bool TestDataSourceExists()
        {
            try
            {
                // Only the folder is checked; whether a given file exists is checked later by the
                // reading methods.
                if (Directory.Exists(_config.FolderPath))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Méthode retournant la liste des colonnes disponible
        /// </summary>
        public List<QueryColumn> GetAvailableColumns(string sql, List<Parameter> parameters)
        {
            var listColumn = new List<QueryColumn>();

            if (!File.Exists(Path.Combine(_config.FolderPath, sql)))
            {
                throw new Exception("Le fichier suivant n'est pas accessible : " + Path.Combine(_config.FolderPath, sql));
            }

            var iColumnNumber = 0;
            var num = 0;
            string tmp = string.Empty;

            var csvReader = new CsvReader(new StreamReader(Path.Combine(_config.FolderPath, sql), Encoding.GetEncoding(1252)));
            csvReader.Configuration.Delimiter = _config.ColumnDelimeter;
            csvReader.Configuration.HasHeaderRecord = _config.ColumntHeader;

            while (csvReader.Read())
            {
                // Only the first record is examined, because the loop ends with break after one
                // pass.
                iColumnNumber = csvReader.Context.Record.Length;
                if (_config.ColumntHeader && csvReader.ReadHeader())
                {
                    foreach (var value in csvReader.Context.HeaderRecord)
                    {
                        tmp = value;
                        num = 0;
                        // Names are compared in upper case, so Code and CODE collide; three Code
                        // headers give CODE, CODE 1, CODE 1 2, as in GetDataTable.
                        while (listColumn.Where(o => o.Name == tmp.ToUpper()).Count() > 0)
                        {
                            num++;
                            tmp = tmp + " " + num.ToString();
                        }

                        // Every CSV column is reported as TypeString, since the file carries no
                        // types.
                        listColumn.Add(new QueryColumn(tmp.ToUpper(), ParameterType.TypeString));
                    }
                }
                else
                {
                    for (var j = 0; j < iColumnNumber; j++)
                    {
                        listColumn.Add(new QueryColumn("COLONNE " + (j + 1).ToString().ToUpper(), ParameterType.TypeString));
                    }
                }

                break;
            }

            // An empty file skips the loop and returns an empty list.
            csvReader.Dispose();

            return listColumn;
        }
    }
}
