using System;
using EtiqPro.Common.Dto;

namespace EtiqPro.Common
{
    /// <summary>
    /// Permet de faire le lien entre selravia et base SQL
    /// </summary>
    [Serializable]
    public sealed class Mapping
    {
        /// <summary>
        /// Champ de la mapping Selravia
        /// </summary>
        public string Key1 { get; set; }

        /// <summary>
        /// Champ de la mapping Sql , 
        /// </summary>
        public string Key2 { get; set; }

        public Mapping() { }
        /// <summary>
        /// Key1 and Key2 are free strings. Nothing here checks that either one names an existing
        /// field.
        /// </summary>
        public Mapping(string key1 , string key2)
        {
            Key1 = key1;
            Key2 = key2;
        }
    }


    /// <summary>
    /// A column returned by GetAvailableColumns. Name is upper-cased and DataType is derived from
    /// the column's CLR type.
    /// </summary>
    [Serializable]
    public sealed class QueryColumn
    {
        public string Name { get; set; }
        public ParameterType DataType { get; set; }

        public QueryColumn() { }

        public QueryColumn(string name , ParameterType dataType)
        {
            Name = name;
            DataType = dataType;
        }
    }
}
