/*
 * Messenger payload asking printer lists to refresh; its text is trimmed and upper-cased, and null
 * becomes empty.
 */
using System;

namespace EtiqPro.Common.ViewModel
{
    public class PrinterMessage
    {
        public const string MessageRefreshList = "REFRESH";       

        public string Message { get; set; }

        public PrinterMessage(string message)
        {
            Message = (message ?? string.Empty).ToUpper().Trim();
        }
    }
}
