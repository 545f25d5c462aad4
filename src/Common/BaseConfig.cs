using System;

namespace EtiqPro.Common
{
    /// <summary>
    /// Represente des information sur l'application
    /// </summary>
    [Serializable]
    public sealed class BaseConfig
    {
        /// <summary>
        /// Application-wide settings, marked serializable so they can be saved with the other
        /// configuration objects.
        /// </summary>
        public Boolean ResetQty { get; set; }
        public string DataFolderPath { get; set; }
    }
}
