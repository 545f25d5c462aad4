/*
 * Backs the tab that lists every data list and routes actions on them. LoadData fetches the lists
 * on a worker thread and publishes them on the UI thread, sorted by Description in descending
 * order. Add and Edit only send ViewOpenMessage, using the same ids the editor gives itself.
 * Delete and Duplicate ask for confirmation, do their work on a worker thread, then send
 * DataListMessage. Reloads arrive through the messenger: a REFRESH from this view model or from an
 * editor brings ProcessDataListMessage back to LoadData.
 */
using EtiqPro.BL.Interface;
using EtiqPro.BL.Service;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.Common.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EtiqPro.ViewModel
{
    public sealed class DataListManagerViewModel : ViewModelBase, ITabViewModel
    {
        private IBLService _service;
        private bool _isBusy;
        public string Id { get; set; }

        public string DisplayName
        {
            get
            {
                return "Liste des données";
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value == _isBusy)
                {
                    return;
                }
                _isBusy = value;
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        public List<DataList> ListDataLists { get; set; }

        #region Ctor

        /// <summary>
        /// Loads synchronously from a FakeBLService. It creates no commands and does not register
        /// for messages.
        /// </summary>
        public DataListManagerViewModel()
        {
            _service = new FakeBLService();
            IsBusy = false;
            ListDataLists = _service.DataManager.GetDataLists(null);
            this.RaisePropertyChanged(() => this.ListDataLists);
        }

        /// <summary>
        /// Registers for DataListMessage before the first load, so a REFRESH sent during startup is
        /// not missed.
        /// </summary>
        public DataListManagerViewModel(IBLService service)
        {
            _service = service;
            Id = "2-4";
            CloseTab = new RelayCommand(CloseTabEvent);
            Load = new RelayCommand(LoadData);
            Add = new RelayCommand(AddData);
            Delete = new RelayCommand<DataList>(DeleteData);
            Edit = new RelayCommand<DataList>(EditData);
            Duplicate = new RelayCommand<DataList>(DuplicateData);
            Messenger.Default.Register<DataListMessage>(this, ProcessDataListMessage);
            LoadData();
        }

        #endregion Ctor

        #region Command

        public RelayCommand CloseTab { get; set; }
        public RelayCommand Load { get; set; }
        public RelayCommand Add { get; set; }
        public RelayCommand<DataList> Delete { get; set; }
        public RelayCommand<DataList> Edit { get; set; }
        public RelayCommand<DataList> Duplicate { get; set; }

        #endregion Command

        #region Method

        /// <summary>
        /// Unregisters before sending the close message, so this view model stops reacting to
        /// refreshes once it asks to be closed.
        /// </summary>
        private void CloseTabEvent()
        {
            Messenger.Default.Unregister(this);
            Messenger.Default.Send(new ViewCloseMessage(Id));
        }

        private async void LoadData()
        {
            try
            {
                IsBusy = true;
                await Task.Factory.StartNew(() =>
                {
                    var data = _service.DataManager.GetDataLists(null);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Sorted descending by Description; for example, "B" is placed before "A".
                        ListDataLists = data.OrderByDescending(o => o.Description).ToList();
                        this.RaisePropertyChanged(() => this.ListDataLists);
                    });
                });
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// "2-50" matches the Id the editor gives a list created from a null DataList.
        /// </summary>
        private void AddData()
        {
            try
            {
                Messenger.Default.Send(new ViewOpenMessage("2-50"));
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        /// <summary>
        /// IsBusy is set before the prompt, so the tab shows busy while the dialog is open. REFRESH
        /// reloads this tab through ProcessDataListMessage, and DELETE follows for any other
        /// listeners.
        /// </summary>
        private async void DeleteData(DataList data)
        {
            try
            {
                IsBusy = true;

                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous supprimer cette liste des données ?"))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        _service.DataManager.DeleteDataList(data);
                    });
                    Messenger.Default.Send(new DataListMessage("REFRESH", data));
                    Messenger.Default.Send(new DataListMessage("DELETE", data));
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Duplication works on the file through FileHelper rather than through the service. The
        /// REFRESH that follows reloads the list so the copy appears.
        /// </summary>
        private async void DuplicateData(DataList data)
        {
            try
            {
                IsBusy = true;
                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous dupliquer cette liste des données ?"))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        FileHelper.DuplicateDataList(data.Filename);
                    });
                    Messenger.Default.Send(new DataListMessage("REFRESH", data));
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void EditData(DataList data)
        {
            try
            {
                // Builds "2-5" followed by the Filename, the same Id the editor constructor
                // derives. It passes the DataList so the editor can load it.
                Messenger.Default.Send(new ViewOpenMessage("2-5" + data.Filename, data));
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        /// <summary>
        /// Only REFRESH is handled here; DELETE and any other message text are ignored.
        /// </summary>
        private void ProcessDataListMessage(DataListMessage message)
        {
            try
            {
                if (message.Message == "REFRESH")
                {
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        #endregion Method
    }
}
