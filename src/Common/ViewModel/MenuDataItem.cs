/*
 * View model for one menu entry in a tree of entries. Clicking invokes SendMenuClicked, which
 * sends a ViewOpenMessage carrying the entry's Id through the default Messenger, so the view with
 * that tab id can open. Only IsEnabled raises PropertyChanged; the other setters change the field
 * silently, so a bound view does not see those changes once it has read the values.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;

namespace EtiqPro.Common.ViewModel
{
    public class MenuDataItem : ViewModelBase
    {
        #region Members
        private string _id;
        private string _value;
        private string _imageUrl;
        private int _imageWidth;
        private int _imageHeight;
        private bool _isEnabled;
        /// <summary>
        /// Starts as an empty collection, so children can be added without a null check; the setter
        /// can still replace it with null.
        /// </summary>
        private ObservableCollection<MenuDataItem> _children = new ObservableCollection<MenuDataItem>();
        #endregion

        /// <summary>
        /// Leaves IsEnabled false, while the constructor taking only an id and a value enables the
        /// entry.
        /// </summary>
        public MenuDataItem()
        {
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
        }

        public MenuDataItem(string id, string value)
        {
            _id = id;
            _value = value;
            _isEnabled = true;
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
        }

        public MenuDataItem(string id, string value, bool isEnabledMenu)
        {
            _id = id;
            _value = value;
            _isEnabled = isEnabledMenu;
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
        }

        public MenuDataItem(string id, string value, bool isEnabledMenu, string imagePath)
        {
            _id = id;
            _value = value;
            _isEnabled = isEnabledMenu;
            ImageUrl = imagePath;
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
        }

        /// <summary>
        /// Width and height stay 0 unless this constructor or the setters give them.
        /// </summary>
        public MenuDataItem(string id, string value, bool isEnabledMenu, string imagePath, int imageWidth, int imageHeight)
        {
            _id = id;
            _value = value;
            _isEnabled = isEnabledMenu;
            ImageUrl = imagePath;
            SendMenuClicked = new RelayCommand(SendMenuClickedEvent);
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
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

        /// <summary>
        /// Empty or whitespace paths read as null, so a binding gets no image source rather than an
        /// empty one.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_imageUrl))
                {
                    return null;
                }

                return _imageUrl;
            }

            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                }
            }
        }

        public int ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                if (_imageWidth != value)
                {
                    _imageWidth = value;
                }
            }
        }

        public int ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                }
            }
        }

        /// <summary>
        /// The one setter that notifies, so enabling or disabling an entry after it is shown
        /// updates the menu.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        public ObservableCollection<MenuDataItem> Children
        {
            get { return _children; }
            set
            {
                if (_children != value)
                {
                    _children = value;
                }
            }
        }

        /// <summary>
        /// Set by every constructor and never replaced.
        /// </summary>
        public RelayCommand SendMenuClicked { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Reads _id at click time, so an Id changed after construction changes which tab the
        /// message names.
        /// </summary>
        private void SendMenuClickedEvent()
        {
            var tabId = _id;
            Messenger.Default.Send<ViewOpenMessage>(new ViewOpenMessage(tabId));
        }
        #endregion
    }
}
