/*
 * Messenger payload naming a data-list action and the DataList it concerns; the text is trimmed
 * and upper-cased and null becomes empty, so " refresh " matches MessageRefreshList.
 */
using System;
using EtiqPro.Common.Dto;

namespace EtiqPro.Common.ViewModel
{
    public class DataListMessage
    {
        public const string MessageRefreshList = "REFRESH";
        public const string MessageDelete = "DELETE";

        public string Message { get; set; }
        public DataList DataList { get; set; }

        public DataListMessage(string message)
        {
            Message = (message ?? string.Empty).ToUpper().Trim();
        }

        public DataListMessage(string message, DataList datalist)
        {
            Message = (message ?? string.Empty).ToUpper().Trim();
            DataList = datalist;
        }
    }
}
