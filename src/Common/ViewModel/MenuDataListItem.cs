/*
 * View model for a menu entry bound to one DataList. Its click command sends a ViewOpenMessage
 * with the entry's Id and that DataList through the default Messenger; none of its setters raise
 * PropertyChanged.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace EtiqPro.Common.ViewModel
{
    public class MenuDataListItem : ViewModelBase
    {
        #region Members
        private string _id;
        private string _value;
        private EtiqPro.Common.Dto.DataList _dataSource;
        #endregion

        /// <summary>
        /// Leaves Id, Value and DataSource null; a click then sends a message with a null tab id
        /// and a null data list.
        /// </summary>
        public MenuDataListItem()
        {
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
        }

        public MenuDataListItem(string id, string value, EtiqPro.Common.Dto.DataList dataSource)
        {
            _id = id;
            _value = value;
            DataSource = dataSource;
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
        }

        #region Properties
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                }
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                }
            }
        }

        public EtiqPro.Common.Dto.DataList DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                }
            }
        }

        public RelayCommand SendMenuClicked { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Both values are read at click time, so the receiver gets whatever Id and DataSource hold
        /// at that moment.
        /// </summary>
        private void SendMenuClickedEvent()
        {
            var tabId = _id;
            Messenger.Default.Send<ViewOpenMessage>(new ViewOpenMessage(tabId, _dataSource));
        }
        #endregion


    }
}
