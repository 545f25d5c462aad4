/*
 * Shows the label list in a tab and handles its commands. The constructor that takes a service
 * sets up the commands, subscribes to LabelMessage and loads the labels. Delete and duplicate ask
 * for confirmation, run on a background task, then send "REFRESH", which ProcessLabelMessage turns
 * into a reload. Add and edit only send ViewOpenMessage ids. Close unsubscribes and then sends
 * ViewCloseMessage with Id. IsBusy is set for the length of each confirmed or background
 * operation.
 */
namespace EtiqPro.ViewModel
{
    using Common;
    using Common.Business;
    using EtiqPro.Common.Dto;
    using EtiqPro.Common.ViewModel;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using BL.Service;
    using BL.Interface;

    public sealed class LabelManagerViewModel : ViewModelBase, ITabViewModel
    {
        #region Private Fields

        private readonly IBLService _service;

        #endregion

        #region Display Fields

        private bool _isBusy;

        public string Id { get; set; }

        public string DisplayName => "Gestion des étiquettes";

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Returning early means PropertyChanged is raised only when the value actually
                // changes.
                if (value == _isBusy)
                {
                    return;
                }

                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public List<Label> ListLabels { get; set; }

        #endregion

        /// <summary>
        /// This constructor uses FakeBLService and loads synchronously. It sets no commands and no
        /// Id, and it does not subscribe to messages, so the command properties stay null.
        /// </summary>
        public LabelManagerViewModel()
        {
            _service = new FakeBLService();
            IsBusy = false;
            ListLabels = _service.LabelManager.GetLabels(null);
            RaisePropertyChanged("ListLabels");
        }

        public LabelManagerViewModel(IBLService service)
        {
            _service = service;

            // Id is what ViewCloseMessage carries to say which tab is closing.
            Id = "3-1";

            CloseTab = new RelayCommand(CloseTabEvent);
            Load = new RelayCommand(LoadData);
            Add = new RelayCommand(AddData);
            Delete = new RelayCommand<Label>(DeleteData);
            Edit = new RelayCommand<Label>(EditData);
            Duplicate = new RelayCommand<Label>(DuplicateData);

            // This subscription is how REFRESH broadcasts reach ProcessLabelMessage; CloseTabEvent
            // removes it.
            Messenger.Default.Register<LabelMessage>(this, ProcessLabelMessage);

            LoadData();
        }

        public RelayCommand CloseTab { get; set; }

        public RelayCommand Load { get; set; }

        public RelayCommand Add { get; set; }

        public RelayCommand<Label> Delete { get; set; }

        public RelayCommand<Label> Edit { get; set; }

        public RelayCommand<Label> Duplicate { get; set; }

        private void CloseTabEvent()
        {
            // Unsubscribing first means a closed tab no longer reloads when REFRESH is sent.
            Messenger.Default.Unregister(this);
            Messenger.Default.Send(new ViewCloseMessage(Id));
        }

        private async void LoadData()
        {
            try
            {
                IsBusy = true;
                // GetLabels runs off the UI thread. Its result is assigned through the dispatcher
                // so the ListLabels change is raised on the UI thread. An exception from the task
                // comes back through await into the catch.
                await Task.Factory.StartNew(() =>
                {
                    var data = _service.LabelManager.GetLabels(null);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ListLabels = data;
                        RaisePropertyChanged("ListLabels");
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

        private void AddData()
        {
            try
            {
                // Add sends the fixed id "3-2-0" with no label, while Edit builds its id from the
                // file name.
                Messenger.Default.Send(new ViewOpenMessage("3-2-0"));
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private async void DeleteData(Label data)
        {
            try
            {
                IsBusy = true;
                // IsBusy is already true while the dialog is open. A refusal skips the delete and
                // the refresh.
                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous supprimer cette étiquette ?"))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        _service.LabelManager.DeleteLabel(data);
                    });

                    // Every LabelMessage recipient gets this message, including this instance,
                    // which reloads. The message is not sent if the delete throws.
                    Messenger.Default.Send(new LabelMessage("REFRESH"));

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

        private void EditData(Label data)
        {
            try
            {
                // For example, a Filename of "a.lbl" gives the id "3-2-a.lbl", and the label
                // itself goes along as the second argument.
                Messenger.Default.Send(new ViewOpenMessage("3-2-" + data.Filename, data));
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private async void DuplicateData(Label data)
        {
            try
            {
                IsBusy = true;
                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous dupliquer cette étiquette ?"))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        // Duplication works on the file name through FileHelper, not through the
                        // service.
                        FileHelper.DuplicateLabel(data.Filename);
                    });

                    Messenger.Default.Send(new LabelMessage("REFRESH"));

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

        private void ProcessLabelMessage(LabelMessage message)
        {
            try
            {
                // Any message text other than "REFRESH" is ignored.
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

    }

}
