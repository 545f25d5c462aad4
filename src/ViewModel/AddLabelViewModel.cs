using EtiqPro.BL.Interface;
using EtiqPro.BL.Service;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.Common.Interface;
using EtiqPro.Common.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace EtiqPro.ViewModel
{
    /// <summary>
    /// Edit tab for one label, the counterpart of AddDataListViewModel. The layout itself lives in
    /// the editor view (LabelEditor); this class keeps the title, description and data-list ticks.
    /// </summary>
    public sealed class AddLabelViewModel : ViewModelBase, ITabViewModel, INotifyDataErrorInfo, IDirty
    {
        public IBLService _service;
        private bool _isBusy;
        private Label _label;
        private Label _oldLabel;
        private bool _isDirty;
        private ILabelEditorView _labelEditor;
        // Handed to the editor once and filled in place, so its dialogs see the columns as soon
        // as they are loaded.
        private readonly List<QueryColumn> _columns = new List<QueryColumn>();
        // Each reading of the columns waits for the one before, so the last tick is applied last.
        private Task _columnsRead = Task.FromResult(true);

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public ObservableCollection<SelectedTitleViewModel> ListDataListSelected { get; set; }

        public string Title
        {
            get { return _label.Title; }
            set
            {
                if (value == _label.Title)
                {
                    return;
                }
                _label.Title = value;
                this.RaisePropertyChanged(() => this.Title);
                SetDirty(true);
            }
        }

        public string Description
        {
            get { return _label.Description; }
            set
            {
                if (value == _label.Description)
                {
                    return;
                }
                _label.Description = value;
                this.RaisePropertyChanged(() => this.Description);
                SetDirty(true);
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

        /// <summary>
        /// Set by AddLabelView when it loads; the label layout and the binding columns are handed
        /// to it at once. The layout lives in the view, so a view this tab leaves hands it back
        /// first.
        /// </summary>
        public ILabelEditorView LabelEditor
        {
            get { return _labelEditor; }
            set
            {
                if (_labelEditor != null && _labelEditor != value)
                    _label.Data = _labelEditor.GetLabel();
                _labelEditor = value;
                if (_labelEditor != null)
                {
                    _labelEditor.SetLabel(_label.Data);
                    _labelEditor.SetAvailableBindingColumns(_columns);
                }
            }
        }

        #region Ctor

        public AddLabelViewModel()
        {
            _service = new FakeBLService();
            _label = new Label();
        }

        /// <summary>
        /// A null label means a new one, with Id "3-2-0"; an existing one gets "3-2-" followed by
        /// its Filename, the id LabelManagerViewModel sends.
        /// </summary>
        public AddLabelViewModel(IBLService service, Label label)
        {
            _service = service;
            if (label != null)
            {
                Id = "3-2-" + label.Filename;
                _oldLabel = UITools.CopyObject(label);
                DisplayName = label.Title;
            }
            else
            {
                Id = "3-2-0";
                DisplayName = "Nouvelle étiquette";
            }
            _label = label ?? new Label();

            CloseTab = new RelayCommand(CloseTabEvent);
            Load = new RelayCommand(LoadData);
            Cancel = new RelayCommand(CancelData);
            Save = new RelayCommand(async () => await Task.Run(() => SaveData()));
            RestoreFile = new RelayCommand(RestoreFileData, RestoreFileCanExecute);
            LoadData();
        }

        #endregion Ctor

        #region Command

        public RelayCommand CloseTab { get; set; }
        public RelayCommand Load { get; set; }
        public RelayCommand Cancel { get; set; }
        public RelayCommand Save { get; set; }
        public RelayCommand RestoreFile { get; set; }

        #endregion Command

        #region Method

        private async void CloseTabEvent()
        {
            if (IsDirty())
            {
                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous enregistrer les modifications ?"))
                {
                    await SaveData();
                    if (IsDirty())
                        return;
                }
            }
            Messenger.Default.Send(new ViewCloseMessage(Id));
        }

        private void CancelData()
        {
            _label = UITools.CopyObject(_oldLabel) ?? new Label();
            if (LabelEditor != null)
                LabelEditor.SetLabel(_label.Data);
            LoadData();
        }

        /// <summary>
        /// Lists every data list, ticked when mapped to this label, then reads the columns of the
        /// ticked lists for the editor's binding choices, and again whenever a tick changes.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                IsBusy = true;
                await Task.Factory.StartNew(() =>
                {
                    var dataLists = _service.DataManager.GetDataLists(null);
                    var mapping = _service.ConfigManager.GetDataListByLabelMapping(_label.Key);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        this.RaisePropertyChanged(() => this.Title);
                        this.RaisePropertyChanged(() => this.Description);

                        ListDataListSelected = new ObservableCollection<SelectedTitleViewModel>();
                        foreach (var o in dataLists)
                        {
                            var item = new SelectedTitleViewModel(o.Title, o.Description, mapping.Contains(o.Key), o.Key);
                            item.PropertyChanged += (sender, e) =>
                            {
                                if (e.PropertyName == "IsSelected")
                                    LoadColumns(dataLists);
                            };
                            ListDataListSelected.Add(item);
                        }
                        this.RaisePropertyChanged(() => this.ListDataListSelected);
                        LoadColumns(dataLists);
                    });
                });
                SetDirty(false);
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
        /// Fills the list handed to the editor again with the columns of those data lists that are
        /// ticked, read off the UI thread.
        /// </summary>
        private void LoadColumns(List<DataList> dataLists)
        {
            var ticked = dataLists.Where(o => ListDataListSelected.Any(s => s.IsSelected && s.Key == o.Key)).ToList();
            _columnsRead = _columnsRead.ContinueWith(t =>
            {
                var columns = new List<QueryColumn>();
                foreach (var dataList in ticked)
                {
                    try
                    {
                        columns.AddRange(_service.DataManager.GetAvailableColumns(dataList).Where(o => !columns.Any(c => c.Name == o.Name)));
                    }
                    catch (Exception)
                    {
                        // A list whose columns cannot be read adds none.
                    }
                }

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    _columns.Clear();
                    _columns.AddRange(columns);
                });
            });
        }

        /// <summary>
        /// Takes the layout from the editor, validates, then saves the label and its data-list
        /// mapping. Nothing is written when validation fails.
        /// </summary>
        private async Task SaveData()
        {
            try
            {
                IsBusy = true;
                DataValidation();
                if (!HasErrors)
                {
                    if (LabelEditor != null)
                        _label.Data = LabelEditor.GetLabel();
                    await Task.Factory.StartNew(() =>
                    {
                        _service.LabelManager.SaveLabel(_label);
                        var dataListKeys = ListDataListSelected.Where(o => o.IsSelected).Select(o => o.Key).ToList();
                        _service.ConfigManager.SaveLabelDataListMapping(_label.Key, dataListKeys);
                    });
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Messenger.Default.Send(new LabelMessage("REFRESH", _label));
                        DisplayName = _label.Title;
                        this.RaisePropertyChanged(() => this.DisplayName);
                        UITools.Instance.ShowMessageInfoAsync("L'étiquette a été enregistrée");
                        SetDirty(false);
                        ListDataListSelected.ToList().ForEach(o => o.SetDirty(false));
                    });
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
        /// Copies the backup of this label over its file, then reloads it into the editor.
        /// </summary>
        private async void RestoreFileData()
        {
            try
            {
                if (RestoreFileCanExecute() == false)
                {
                    return;
                }
                IsBusy = true;
                await Task.Factory.StartNew(() =>
                {
                    System.IO.File.Copy(System.IO.Path.Combine(FileHelper.GetBackupLabelPath(), _label.Filename), System.IO.Path.Combine(FileHelper.GetLabelPath(), _label.Filename), true);
                    _label = _service.LabelManager.GetLabelByFilename(_label.Filename);
                    _oldLabel = UITools.CopyObject(_label);
                });
                if (LabelEditor != null)
                    LabelEditor.SetLabel(_label.Data);
                LoadData();
                Messenger.Default.Send(new LabelMessage("REFRESH", _label));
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

        private bool RestoreFileCanExecute()
        {
            try
            {
                return !string.IsNullOrEmpty(_label.Filename)
                    && System.IO.File.Exists(System.IO.Path.Combine(FileHelper.GetBackupLabelPath(), _label.Filename));
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region Datavalidation
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }

        public bool HasErrors
        {
            get { return _errors.Any(o => o.Value != null && o.Value.Count > 0); }
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Title and Description must be non-empty.
        /// </summary>
        public void DataValidation()
        {
            _errors["Title"] = new List<string>();
            _errors["Description"] = new List<string>();
            if (string.IsNullOrEmpty(Title))
            {
                _errors["Title"].Add("Obligatoire.");
            }
            RaiseErrorsChanged("Title");

            if (string.IsNullOrEmpty(Description))
            {
                _errors["Description"].Add("Obligatoire.");
            }
            RaiseErrorsChanged("Description");
        }

        #endregion Datavalidation

        /// <summary>
        /// Dirty if a field or the layout changed, or if any tick was touched.
        /// </summary>
        public bool IsDirty()
        {
            return _isDirty || (ListDataListSelected != null && ListDataListSelected.Any(o => o.IsDirty()));
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }
        #endregion Method
    }
}
