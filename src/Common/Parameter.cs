using System;
using EtiqPro.Common.Dto;

namespace EtiqPro.Common
{
    /// <summary>
    /// Represente un parametre de requête SQL , soit sa valeur , sa description en FR , et son type
    /// TypeString,TypeInteger,TypeDecimal,TypeDate,TypeBool
    /// </summary>
    [Serializable]
    public sealed class Parameter
    {
        /// <summary>
        /// Name is stored without the @ prefix. The SQL Server service adds the prefix and looks
        /// for the result in the query text.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Value is passed to the SQL parameter as it is, so its type must suit DataType.
        /// </summary>
        public object Value { get; set; }
        public ParameterType DataType { get; set; }

        public Parameter()
        {

        }
        public Parameter(string name , string description, object value, ParameterType dataType)
        {
            Name = name;
            Description = description;
            Value = value;
            DataType = dataType;
        }
    }
}
