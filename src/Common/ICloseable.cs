using System;

namespace EtiqPro.Common
{
    /// <summary>
    /// View model qui demande la fermeture de sa fenêtre
    /// </summary>
    public interface ICloseable
    {
        event EventHandler<EventArgs> RequestClose;
    }
}
