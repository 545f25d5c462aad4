/*
 * Messenger payload asking for a preview or a print of a label over a copy of at most 100 or 2500
 * data rows.
 */
using System.Data;
using System.Linq;
using EtiqPro.Common.Dto;

namespace EtiqPro.Common.ViewModel
{
    public class ViewPrintPreviewMessage
    {
        public const int MaxNumberLabelPreview = 100;
        public const int  MaxNumberLabelPrint = 2500;
        public const string MessagePrint = "PRINT";
        public const string MessagePreview = "PREVIEW";       
        public string Message { get; set; }
        public DataTable Data { get; set; }
        public Label Label { get; set; }        
        public PrintSettings Printer { get; set; }

        public ViewPrintPreviewMessage(string message, DataTable data, Label label)
        {
            Message = message;
            // CopyToDataTable throws on an empty sequence, so an empty table is cloned for its
            // columns instead; with 3000 rows, the preview keeps the first 100.
            Data = data.Rows.Count == 0 ? data.Clone() : data.Rows.OfType<DataRow>().Take(MaxNumberLabelPreview).CopyToDataTable();
            Label = label;
        }

        public ViewPrintPreviewMessage(string message, DataTable data, Label label, PrintSettings printer)
        {
            Message = message;
            // Printing works the same way, capped at 2500 rows.
            Data = data.Rows.Count == 0 ? data.Clone() : data.Rows.OfType<DataRow>().Take(MaxNumberLabelPrint).CopyToDataTable();
            Label = label;
            Printer = printer;
        }
    }       
}
