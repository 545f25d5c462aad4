/*
 * Messenger payload naming a label action and the Label it concerns; the text is trimmed and
 * upper-cased and null becomes empty, so "delete" matches MessageDelete.
 */
using System;
using EtiqPro.Common.Dto;

namespace EtiqPro.Common.ViewModel
{
    public class LabelMessage
    {
        public const string MessageRefreshList = "REFRESH";
        public const string MessageDelete = "DELETE";

        public string Message { get; set; }
        public Label Label { get; set; }

        public LabelMessage(string message)
        {
            Message = (message ?? string.Empty).ToUpper().Trim();
        }

        public LabelMessage(string message, Label label)
        {
            Message = (message ?? string.Empty).ToUpper().Trim();
            Label = label;
        }
    }
}
