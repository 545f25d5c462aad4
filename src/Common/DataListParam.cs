using System;

namespace EtiqPro.Common
{
    /// <summary>
    /// Parametre reliant un printer , une Label , une DataList
    /// </summary>
    [Serializable]
    public sealed class DataListParam
    {
        /// <summary>
        /// Both keys are plain strings. Nothing here checks that they refer to an existing printer
        /// or label.
        /// </summary>
        public string PrinterKey { get; set; }
        public string LabelKey { get; set; }

        public DataListParam() { }

        public DataListParam(string printerKey, string labelKey)
        {
            PrinterKey = printerKey;
            LabelKey = labelKey;
        }
    }
}
