using EtiqPro.Common.Dto;

namespace EtiqPro.Common.ViewModel
{
    public class ViewOpenMessage
    {
        public string TabId { get; set; }

        public DataList DataSouce { get; set; }

        public Label Label { get; set; }

        public ViewOpenMessage(string tabId)
        {
            TabId = tabId;
        }

        public ViewOpenMessage(string tabId, DataList dataSource)
        {
            TabId = tabId;
            DataSouce = dataSource;
        }

        public ViewOpenMessage(string tabId, Label label)
        {
            TabId = tabId;
            Label = label;
        }
    }
}
