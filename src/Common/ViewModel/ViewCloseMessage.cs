/*
 * Messenger payload naming, by id, the tab that should close.
 */
namespace EtiqPro.Common.ViewModel
{
    public class ViewCloseMessage
    {
        public string TabId { get; set; }

        public ViewCloseMessage(string tabId)
        {
            TabId = tabId;
        }
    }
}
