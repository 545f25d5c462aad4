/*
 * Messenger payload for actions on the data grid, carrying either a quantity or a to-print flag.
 */
namespace EtiqPro.Common.ViewModel
{
    public class DataViewMessage
    {
        public const string MessageSetQty = "SET_QTY";
        public const string MessageSetQty1 = "SET_QTY1";        
        public const string MessageSetQtyFocus = "SET_QTY_FOCUS";
        public const string MessageSetToPrint = "SET_TO_PRINT";
        public const string MessagePrintSelected = "PRINT_SELECTED";
        public const string MessageCheckSelected = "CHECK_SELECTED";
        public const string MessageUnCheckSelected = "UNCHECK_SELECTED";
        public const string MessagePreviewSelected = "PREVIEW_SELECTED";
        public const string MessageClearChecked = "CLEAR_CHECKED";

        public string Message { get; set; }

        public int Quantity { get; set; }

        public bool ToPrint { get; set; }

        /// <summary>
        /// Unlike the other messages, Message is kept as given, neither trimmed nor upper-cased, so
        /// receivers must match the constants exactly.
        /// </summary>
        public DataViewMessage(string message, int quantity)
        {
            Message = message;
            Quantity = quantity;
        }

        /// <summary>
        /// Each constructor sets one payload; the other keeps its default, 0 or false.
        /// </summary>
        public DataViewMessage(string message, bool toPrint)
        {
            Message = message;
            ToPrint = toPrint;
        }

        public DataViewMessage(string message)
        {
            Message = message;
        }
    }
}
