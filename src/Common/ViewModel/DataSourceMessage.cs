/*
 * Messenger payload asking data-source lists to refresh; its text is trimmed and upper-cased, and
 * null becomes empty.
 */
using System;

namespace EtiqPro.Common.ViewModel
{
    public class DataSourceMessage
    {
        public const string MessageRefreshDataSourceList = "REFRESH_DATASOURCE_LIST";

        public string Message { get; set; }

        public DataSourceMessage(string message)
        {
            Message = (message ?? string.Empty).ToUpper().Trim();
        }
    }
}
