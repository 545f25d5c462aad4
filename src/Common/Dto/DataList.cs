/*
 * Serializable description of a parameterized data list: a title, a description, the query text
 * and a file name.
 */
using System;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Liste de donnée paramétrée
    /// </summary>
    [Serializable]
    public sealed class DataList
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Query { get; set; }
        public String Filename { get; set; }
        /// <summary>
        /// Key is the file name, so two lists with the same Filename share one key.
        /// </summary>
        public string Key { get { return Filename; } }

        public DataList() { }

        public DataList(string title, string description, string query, string filename)
        {
            Title = title;
            Description = description;
            Query = query;
            Filename = filename;
        }
    }
}
