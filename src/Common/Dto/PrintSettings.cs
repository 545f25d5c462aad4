/*
 * Serializable printer setting built on the imported printing SDK types. It holds how to reach the
 * printer, its resolution, its printer language and the print orientation.
 */
using System;

using Neodynamic.SDK.Printing;

namespace EtiqPro.Common.Dto
{
    /// <summary>
    /// Represente une imprimante sur le réseau ou non
    /// </summary>
    [Serializable]
    public sealed class PrintSettings
    {
        public string Title { get; set; }
        public bool IsDefault { get; set; }
        public CommunicationType PrinterType { get; set; }
        public string PrinterName { get; set; }
        public string NetworkIPAddress { get; set; }
        public int NetworkPort { get; set; }
        /// <summary>
        /// Printer resolution in dots per inch, stored as an int with no range check here.
        /// </summary>
        public int Dpi { get; set; }
        public ProgrammingLanguage Language { get; set; }
        public PrintOrientation Orientation { get; set; }
    }
}
