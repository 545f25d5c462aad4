/*
 * Messenger payload naming a tab to open by id; each constructor adds at most one of a DataList or
 * a Label, leaving the other null.
 */
using EtiqPro.Common.Dto;

namespace EtiqPro.Common.ViewModel
{
    public class ViewOpenMessage
    {
        public string TabId { get; set; }

        public DataList DataList { get; set; }

        public Label Label { get; set; }

        public ViewOpenMessage(string tabId)
        {
            TabId = tabId;
        }

        public ViewOpenMessage(string tabId, DataList dataList)
        {
            TabId = tabId;
            DataList = dataList;
        }

        public ViewOpenMessage(string tabId, Label label)
        {
            TabId = tabId;
            Label = label;
        }
    }
}
