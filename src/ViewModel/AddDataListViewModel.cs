/*
 * Backs the editor tab for one data list: its title, its description, an SQL query edited in a
 * T-SQL syntax document, and two checklists that map the list to data sources and to labels.
 * LoadData reads data sources, labels and the stored mappings from the service on a worker thread,
 * then rebuilds the syntax document and both checklists on the UI thread. SaveData copies the
 * editor text into the list, validates it, persists the list and both mappings, then broadcasts a
 * REFRESH DataListMessage. Unsaved state combines this view model's own flag with each checklist
 * item's flag, and CloseTabEvent checks it before unregistering and sending ViewCloseMessage. A
 * query preview runs against the selected data source through a separate BLService.
 */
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
using Infragistics.Documents;
using Infragistics.Documents.Parsing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace EtiqPro.ViewModel
{
    public sealed class AddDataListViewModel : ViewModelBase, ITabViewModel, INotifyDataErrorInfo, IDirty
    {
        /// <summary>
        /// Every data, config and label call in this class goes through this service. The preview
        /// query is the exception: it uses its own BLService.
        /// </summary>
        public IBLService _service;
        private bool _isBusy;
        private DataList _dataList;
        /// <summary>
        /// Baseline that CancelData copies back. It is set for an existing list here and refreshed
        /// by RestoreFileData. It stays null for a new list.
        /// </summary>
        private DataList _olddataList;
        private DsConfig _SelectedDataSource;
        /// <summary>
        /// Covers only this view model's fields and query text. Each checklist item keeps its own
        /// flag, which IsDirty also reads.
        /// </summary>
        private bool _isDirty;
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public DsConfig SelectedDataSource
        {
            get
            {
                return _SelectedDataSource;
            }
            set
            {
                if (value == _SelectedDataSource)
                {
                    return;
                }
                _SelectedDataSource = value;
                this.RaisePropertyChanged(() => this.SelectedDataSource);
                // ExecuteQueryCanExecute depends only on this property, so the command must be
                // told to re-query it whenever the selection changes.
                ExecuteQuery.RaiseCanExecuteChanged();
            }
        }
        public List<DsConfig> ListDataSource { get; set; }
        public ObservableCollection<SelectedTitleViewModel> ListDataSourceSelected { get; set; }
        public ObservableCollection<SelectedTitleViewModel> ListLabelSelected { get; set; }

        /// <summary>
        /// Reads through _dataList. When the constructor received null, LoadData creates _dataList
        /// on its worker thread.
        /// </summary>
        public string Title
        {
            get
            {
                return _dataList.Title;
            }
            set
            {
                if (value == _dataList.Title)
                {
                    return;
                }
                _dataList.Title = value;
                this.RaisePropertyChanged(() => this.Title);
                SetDirty(true);
            }
        }

        public string Description
        {
            get
            {
                return _dataList.Description;

            }
            set
            {
                if (value == _dataList.Description)
                {
                    return;
                }
                _dataList.Description = value;
                this.RaisePropertyChanged(() => this.Description);
                SetDirty(true);
            }
        }

        /// <summary>
        /// Unlike Title and Description, this setter leaves the dirty flag alone. Typing in
        /// SyntaxDocument marks the view model dirty through its TextChanged handler, and SaveData
        /// and ExecuteQueryData copy the snapshot text into _dataList.Query directly.
        /// </summary>
        public string Query
        {
            get { return _dataList.Query; }
            set
            {
                if (value == _dataList.Query)
                {
                    return;
                }
                _dataList.Query = value;
                this.RaisePropertyChanged(() => this.Query);
            }
        }

        /// <summary>
        /// Holds the preview result. ExecuteQueryData assigns it on the UI thread and raises the
        /// change itself, because this auto-property does not notify.
        /// </summary>
        public DataTable Data { get; set; }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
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

        private TextDocument _syntaxDocument;

        /// <summary>
        /// LoadData replaces the document on each load, so handlers attached to an earlier instance
        /// no longer receive edits.
        /// </summary>
        public TextDocument SyntaxDocument
        {
            get
            {
                return _syntaxDocument;
            }
            set
            {
                _syntaxDocument = value;
                this.RaisePropertyChanged(() => this.SyntaxDocument);
            }
        }

        /// <summary>
        /// Computed from Query with no setter. LoadData and DataValidation raise its change by hand
        /// after the query may have changed.
        /// </summary>
        public bool QueryErrorVisible
        {
            get
            {
                if (string.IsNullOrEmpty(Query))
                    return true;
                else
                    return false;
            }
        }
        #region Ctor

        /// <summary>
        /// Uses a FakeBLService. It creates no commands and does not load anything.
        /// </summary>
        public AddDataListViewModel()
        {
            _service = new FakeBLService();
        }

        /// <summary>
        /// A null datalist means a new list, which gets Id "2-50" and no Cancel baseline. An
        /// existing list gets "2-5" followed by its Filename, the same string EditData sends with
        /// ViewOpenMessage.
        /// </summary>
        public AddDataListViewModel(IBLService service, DataList datalist)
        {
            // Commands are created after _dataList is assigned. The final LoadData call is not
            // awaited, so the constructor returns before the lists are filled.
            _service = service;
            if (datalist != null)
            {
                Id = "2-5" + datalist.Filename;
                _olddataList = UITools.CopyObject(datalist);
                DisplayName = datalist.Title;
                this.RaisePropertyChanged(() => this.DisplayName);
            }
            else
            {
                Id = "2-50";
                DisplayName = "Nouvelle liste";
                this.RaisePropertyChanged(() => this.DisplayName);
            }

            _dataList = datalist;
            // Lets the data source checklist follow changes made elsewhere. CloseTabEvent undoes
            // this registration.
            Messenger.Default.Register<DataSourceMessage>(this, ProcessDataSourceMessage);
            CloseTab = new RelayCommand(CloseTabEvent);
            Load = new RelayCommand(() => LoadData());
            Cancel = new RelayCommand(CancelData);
            // Save starts SaveData on a thread-pool thread through Task.Run instead of calling it
            // directly.
            Save = new RelayCommand(async () => await Task.Run(() => SaveData()));
            ExecuteQuery = new RelayCommand(ExecuteQueryData, ExecuteQueryCanExecute);
            RestoreFile = new RelayCommand(RestoreFileData, RestoreFileCanExecute);
            LoadData();
        }

        #endregion Ctor

        #region Command

        public RelayCommand CloseTab { get; set; }
        public RelayCommand Load { get; set; }
        public RelayCommand Cancel { get; set; }
        public RelayCommand Save { get; set; }
        public RelayCommand ExecuteQuery { get; set; }
        public RelayCommand RestoreFile { get; set; }

        #endregion Command

        #region Method

        /// <summary>
        /// If the user declines the prompt, the tab closes without saving. If the user accepts but
        /// the list is still dirty afterwards, the tab stays open. That happens when validation
        /// fails or the save throws, since SaveData then never clears the flag.
        /// </summary>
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
            Messenger.Default.Unregister(this);
            Messenger.Default.Send(new ViewCloseMessage(Id));
        }

        /// <summary>
        /// Uses a fresh copy of the baseline, so later edits cannot alter the baseline itself.
        /// LoadData then re-raises the bindings and clears the dirty flag.
        /// </summary>
        private void CancelData()
        {
            _dataList = UITools.CopyObject(_olddataList);
            LoadData();
        }

        /// <summary>
        /// Service reads run on a worker thread. Everything that touches bound objects, including
        /// SyntaxDocument, is marshalled to the UI dispatcher.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                await Task.Factory.StartNew(() =>
                {
                    if (_dataList == null)
                    {
                        // Gives a new list an empty DataList, so the mapping lookups below use its
                        // default Key.
                        _dataList = new DataList();
                    }

                    var listeDs = _service.DataManager.GetDataSources();

                    var mappingDs = _service.ConfigManager.GetDataSourceByDataListMapping(_dataList.Key);

                    var labels = _service.LabelManager.GetLabels(null);
                    var mappingLabel = _service.ConfigManager.GetLabelByDataListMapping(_dataList.Key);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // TextChanged is subscribed after InitializeText, so loading the stored
                        // query does not mark the list dirty; only later edits do.
                        SyntaxDocument = new TextDocument();
                        SyntaxDocument.Language = new TSqlLanguage();
                        SyntaxDocument.InitializeText(Query);
                        SyntaxDocument.TextChanged += (o, i) =>
                        {
                            SetDirty(true);
                        };

                        RaisePropertyChanged(() => this.QueryErrorVisible);

                        this.RaisePropertyChanged(() => this.Title);
                        this.RaisePropertyChanged(() => this.Description);

                        ListDataSource = UITools.CopyObject<List<DsConfig>>(listeDs);
                        this.RaisePropertyChanged(() => this.ListDataSource);

                        // Data source items use the source's Title as their Key and are ticked
                        // when the stored mapping contains that title. For example, with sources
                        // Prod and Test and a mapping of ["Prod"], only Prod is ticked. Items
                        // start clean because their constructor clears their flag.
                        ListDataSourceSelected = new ObservableCollection<SelectedTitleViewModel>();
                        foreach (var o in listeDs)
                        {
                            ListDataSourceSelected.Add(new SelectedTitleViewModel(o.Title, mappingDs.Contains(o.Title), o.Title));
                        }
                        this.RaisePropertyChanged(() => this.ListDataSourceSelected);

                        // Label items are matched and keyed by the label's Key rather than its
                        // title, unlike the data source items above.
                        ListLabelSelected = new ObservableCollection<SelectedTitleViewModel>();
                        foreach (var o in labels)
                        {
                            ListLabelSelected.Add(new SelectedTitleViewModel(o.Title, mappingLabel.Contains(o.Key), o.Key));
                        }
                        this.RaisePropertyChanged(() => this.ListLabelSelected);
                    });
                });
                // Runs once the worker task returns, clearing the flag set by property changes
                // during loading.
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
        /// The editor text is copied into _dataList first, so DataValidation sees the current
        /// query. Nothing is persisted while any of the three fields is empty.
        /// </summary>
        private async Task SaveData()
        {
            try
            {
                IsBusy = true;
                _dataList.Query = SyntaxDocument.CurrentSnapshot.GetText();
                DataValidation();
                if (!HasErrors)
                {
                    await Task.Factory.StartNew(() =>
                    {
                        // The list is saved before its mappings. Both mappings are stored under
                        // _dataList.Key, and only ticked items' keys are written; for data sources
                        // those keys are titles.
                        _service.DataManager.SaveDataList(_dataList);
                        var dsList = new List<string>();
                        ListDataSourceSelected.ToList().Where(o => o.IsSelected).ToList().ForEach(o => dsList.Add(o.Key));
                        _service.ConfigManager.SaveDataListMapping(_dataList.Key, dsList);

                        var labelList = new List<string>();
                        ListLabelSelected.ToList().Where(o => o.IsSelected).ToList().ForEach(o => labelList.Add(o.Key));

                        _service.ConfigManager.SaveDataListLabelMapping(_dataList.Key, labelList);
                    });
                    // Sends REFRESH so the list manager reloads, updates the tab header to the
                    // saved title, and clears both this view model's flag and every checklist
                    // item's flag.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                   {
                       Messenger.Default.Send(new DataListMessage("REFRESH", _dataList));
                       DisplayName = _dataList.Title;
                       this.RaisePropertyChanged(() => this.DisplayName);
                       UITools.Instance.ShowMessageInfoAsync("Les données ont été enregistrées");
                       SetDirty(false);
                       ListDataSourceSelected.ToList().ForEach((o) => { o.SetDirty(false); });
                       ListLabelSelected.ToList().ForEach((o) => { o.SetDirty(false); });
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
        /// Returns without setting IsBusy when no data source is selected or the editor text is
        /// empty. The query runs through a new BLService initialised with SelectedDataSource
        /// instead of _service, passing 50 and false to GetDataRows.
        /// </summary>
        private async void ExecuteQueryData()
        {
            try
            {
                if (SelectedDataSource == null)
                    return;

                _dataList.Query = SyntaxDocument.CurrentSnapshot.GetText();
                if (string.IsNullOrEmpty(_dataList.Query))
                {
                    return;
                }
                IsBusy = true;
                await Task.Factory.StartNew(() =>
                {
                    var blService = new BLService();
                    blService.Init(SelectedDataSource);
                    DataTable tmp = blService.DataManager.GetDataRows(_dataList, 50, false);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Data = tmp;
                            this.RaisePropertyChanged(() => this.Data);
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
        /// Checks again that a backup exists, because the command may have been enabled before the
        /// file changed.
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
                   // Copies the backup over the data list file, allowing overwrite. It then
                   // re-reads the list by filename and makes that the new Cancel baseline.
                   var backupDatalistFilePath = System.IO.Path.Combine(FileHelper.GetBackupDataListPath(), _dataList.Filename);
                   if (System.IO.File.Exists(backupDatalistFilePath))
                   {
                       System.IO.File.Copy(backupDatalistFilePath, System.IO.Path.Combine(FileHelper.GetDataListPath(), _dataList.Filename), true);
                   }
                   _dataList = _service.DataManager.GetDataListByFilename(_dataList.Filename);
                   _olddataList = UITools.CopyObject(_dataList);
               });
                // LoadData clears the dirty flag, so SetDirty(true) must come after it. As a
                // result, closing the tab after a restore prompts to save.
                await LoadData();
                Messenger.Default.Send(new DataListMessage("REFRESH", _dataList));
                SetDirty(true);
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

        #region Datavalidation
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private object _lock = new object();

        /// <summary>
        /// Returns null for a property that DataValidation has not yet run on, because TryGetValue
        /// leaves the out variable null.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }

        public bool HasErrors
        {
            get
            {
                // Lists that InitDataValidation left empty do not count. Only a key with at least
                // one message makes this true.
                return _errors.Any(o => o.Value != null && o.Value.Count > 0);
            }
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                DataErrorsChangedEventArgs args = new DataErrorsChangedEventArgs(propertyName);
                ErrorsChanged(this, args);
            }
        }

        /// <summary>
        /// Resets all three lists, then adds at most one message per field. ErrorsChanged is raised
        /// for each field whether or not it failed, so bindings also clear old errors. For example,
        /// an empty Title with the other fields filled leaves _errors["Title"] = ["Obligatoire."]
        /// and HasErrors true.
        /// </summary>
        public void DataValidation()
        {
            InitDataValidation();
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

            if (string.IsNullOrEmpty(Query))
            {
                _errors["Query"].Add("Le champ requête est obligatoire.");
            }
            RaiseErrorsChanged("Query");
            this.RaisePropertyChanged(() => this.QueryErrorVisible);
        }

        /// <summary>
        /// Assigns new lists instead of appending to the old ones, so messages do not pile up
        /// across repeated saves.
        /// </summary>
        private void InitDataValidation()
        {
            _errors["Title"] = new List<string>();
            _errors["Description"] = new List<string>();
            _errors["Query"] = new List<string>();
            RaiseErrorsChanged("Query");
        }

        #endregion Datavalidation

        /// <summary>
        /// Only REFRESH_DATASOURCE_LIST is handled. The data source checklist is rebuilt from the
        /// stored mapping the same way LoadData builds it, so its ticks reflect what was last saved
        /// rather than the current selection.
        /// </summary>
        private async void ProcessDataSourceMessage(DataSourceMessage message)
        {
            try
            {
                if (message.Message == "REFRESH_DATASOURCE_LIST")
                {
                    await Task.Factory.StartNew(() =>
                    {
                        var listeDs = _service.DataManager.GetDataSources();

                        var mappingDs = _service.ConfigManager.GetDataSourceByDataListMapping(_dataList.Key);

                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ListDataSource = UITools.CopyObject<List<DsConfig>>(listeDs);
                            this.RaisePropertyChanged(() => this.ListDataSource);

                            ListDataSourceSelected = new ObservableCollection<SelectedTitleViewModel>();

                            foreach (var o in listeDs)
                            {
                                ListDataSourceSelected.Add(new SelectedTitleViewModel(o.Title, mappingDs.Contains(o.Title), o.Title));
                            }
                            this.RaisePropertyChanged(() => this.ListDataSourceSelected);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        /// <summary>
        /// Requires only a selected data source. An empty query is checked inside ExecuteQueryData.
        /// </summary>
        private bool ExecuteQueryCanExecute()
        {
            try
            {
                if (SelectedDataSource == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Enabled only for a list with a filename whose file also exists in the backup folder. Any
        /// exception from the path or file checks counts as false.
        /// </summary>
        private bool RestoreFileCanExecute()
        {
            try
            {
                if (_dataList == null || string.IsNullOrEmpty(_dataList.Filename))
                {
                    return false;
                }
                if (System.IO.File.Exists(System.IO.Path.Combine(FileHelper.GetBackupDataListPath(), _dataList.Filename)))
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Collections that are still null before LoadData's UI block has run count as unchanged.
        /// </summary>
        public bool IsDirty()
        {
            var hasDirtyDSItem = ListDataSourceSelected != null && ListDataSourceSelected.Any(o => o.IsDirty());
            var hasDirtyLabelItem = ListLabelSelected != null && ListLabelSelected.Any(o => o.IsDirty());

            return _isDirty || hasDirtyDSItem || hasDirtyLabelItem;
        }

        /// <summary>
        /// Sets only this view model's own flag. Checklist items are cleared separately, as
        /// SaveData does.
        /// </summary>
        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }
        #endregion Method
    }
}
