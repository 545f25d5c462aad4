/*
 * Serializable label definition holding a title, a description, its Data content and a file name
 * that also serves as its key.
 */
using System;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Reprensente une étiquette
    /// </summary>
    [Serializable]
    public sealed class Label
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Data { get; set; }
        public string Filename { get; set; }
        public string Key { get { return Filename; } }

        public Label()
        {
            // The parameterless constructor leaves Data null until it is set.
            Data = null;
        }

        public Label(string title, string description, string data, string filename)
        {
            Title = title;
            Description = description;
            Data = data;
            Filename = filename;
        }
    }
}
