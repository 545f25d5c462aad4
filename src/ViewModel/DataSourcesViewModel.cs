/*
 * Lists the saved data sources as DataSourceViewModel rows and edits one selected entry at a time,
 * together with the checklist of data lists mapped to it. Loading, saving, deleting and mapping
 * lookups run in a background task through the IBLService, then post their results to the UI
 * thread with DispatcherHelper, with IsBusy set around each. Changing SelectedDataSource cancels
 * the previous entry's edits and reloads the checklist for the new one. InitData resets the choice
 * lists and selects a new blank entry, which Cancel and a successful save both return to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EtiqPro.BL.Service;
using System.ComponentModel;
using EtiqPro.Common.Dto;
using GalaSoft.MvvmLight;
using EtiqPro.Common.Business;
using EtiqPro.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using EtiqPro.BL.Interface;
using Pro.Licensing;
using GalaSoft.MvvmLight.Threading;

namespace EtiqPro.ViewModel
{
    /// <summary>
    /// ViewModel for the listing of the datasource 
    /// </summary>
    public sealed class DataSourcesViewModel : ViewModelBase, EtiqPro.Common.ITabViewModel
    {

        #region Variables

        /// <summary>
        /// The current business service used by the application.
        /// </summary>
        private IBLService _service;
        /// <summary>
        /// Flag use to manage busy indicator
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Written only through SelectedDataSource in this class, so every change runs the cancel
        /// and reload steps.
        /// </summary>
        private DataSourceViewModel _selectedDataSource;

        #endregion

        #region Public Properties

        /// <summary>
        /// Sent in the ViewCloseMessage raised by CloseTab; the service constructor sets "2-1", and
        /// the parameterless constructor leaves it null.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Display Name of this ViewModel
        /// </summary>
        public string DisplayName
        {
            get { return "Sources des données"; }
        }

        public List<DataSourceType> ListDataSourceType { get; set; }

        /// <summary>
        /// Proxies the selected entry's DsType. With nothing selected it reads SqlServer and
        /// ignores writes; assigning the current type raises nothing.
        /// </summary>
        public DataSourceType SelectedDataSourceType 
        {
            get
            {
                if (SelectedDataSource != null)
                    return SelectedDataSource.DsType;
                else
                    return DataSourceType.SqlServer;
            }

            set
            {
                if (SelectedDataSource != null)
                {
                    if (value != SelectedDataSource.DsType)
                    {
                        SelectedDataSource.DsType = value;
                        RaisePropertyChanged("SelectedDataSourceType");
                    }
                }
            }
        }

        public List<AuthenticationType> ListAuthenticationType { get; set; }

        public List<SageFileType> ListSageFileType { get; set; }

        /// <summary>
        /// Observable Collection of <see cref="DataSourceViewModel" />.
        /// </summary>
        /// <value>Data of <see cref="DataSourceViewModel" />.</value>
        public ObservableCollection<DataSourceViewModel> ListDataSource { get; set; }

        public DataSourceViewModel SelectedDataSource
        {
            get
            {
                return _selectedDataSource;
            }

            set
            {
                // Replacing the selection calls CancelEdit on the old entry first, so its unsaved
                // changes are dropped whether the new value is another row, a blank entry or null.
                if (value != _selectedDataSource)
                {
                    if (_selectedDataSource != null)
                        _selectedDataSource.CancelEdit();

                    _selectedDataSource = value;
                    // Called without awaiting: the async method returns at its first await, so
                    // both notifications below are raised before the checklist arrives.
                    ChargerMappingDataSourceDataList();
                    RaisePropertyChanged("SelectedDataSource");
                    RaisePropertyChanged("SelectedDataSourceType");
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by the selected entry's mapping load and raised afterwards; it is
        /// never cleared in place.
        /// </summary>
        public ObservableCollection<SelectedTitleViewModel> ListDataListSelected { get; set; }

        /// <summary>
        /// Flag use to manage busy indicator
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Uses FakeBLService and a prefilled SqlServer entry, creates no commands and offers three
        /// source types without Odbc. The selection is set, and its mapping load started, before
        /// LoadData fills ListDataSource.
        /// </summary>
        public DataSourcesViewModel()
        {
            _service = new FakeBLService();

            IsBusy = false;

            DsConfig o = new DsConfig();
            o.DsType = DataSourceType.SqlServer;
            o.Title = "TEST";
            o.DbName = "BIJOU";
            o.DbServerName = @"LOCAL\SQLSERVER";
            o.AuthenticationType = AuthenticationType.SqlServer;
            o.UserName = "UserName";
            o.Password = "Password";

            SelectedDataSource = new DataSourceViewModel(o, this);

            ListDataSourceType = new List<DataSourceType>();
            ListDataSourceType.Add(DataSourceType.SqlServer);
            ListDataSourceType.Add(DataSourceType.OdbcSage);
            ListDataSourceType.Add(DataSourceType.Csv);
            RaisePropertyChanged("ListDataSourceType");

            LoadData();

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourcesViewModel"/> class.
        /// </summary>
        public DataSourcesViewModel(IBLService service)
        {
            // Commands exist before InitData runs; InitData selects a blank entry, which starts a
            // mapping load, and LoadData then starts fetching the saved sources, so both
            // background tasks are in flight when the constructor returns.
            _service = service;

            Id = "2-1";

            CloseTab = new GalaSoft.MvvmLight.Command.RelayCommand(CloseTabEvent);
            Load = new GalaSoft.MvvmLight.Command.RelayCommand(LoadData);
            Cancel = new GalaSoft.MvvmLight.Command.RelayCommand(CancelData);
            Save = new GalaSoft.MvvmLight.Command.RelayCommand(SaveData);

            InitData();

            LoadData();
        }

        /// <summary>
        /// Rebuilds the three option lists and then selects a new blank entry; because that goes
        /// through SelectedDataSource, the previous selection's edits are cancelled.
        /// </summary>
        private void InitData()
        {
            ListDataSourceType = new List<DataSourceType>();
            ListDataSourceType.Add(DataSourceType.SqlServer);
            ListDataSourceType.Add(DataSourceType.OdbcSage);
            ListDataSourceType.Add(DataSourceType.Csv);
            ListDataSourceType.Add(DataSourceType.Odbc);
            RaisePropertyChanged("ListDataSourceType");

            ListAuthenticationType = new List<AuthenticationType>();
            ListAuthenticationType.Add(AuthenticationType.Windows);
            ListAuthenticationType.Add(AuthenticationType.SqlServer);
            RaisePropertyChanged("ListAuthenticationType");

            ListSageFileType = new List<SageFileType>();
            ListSageFileType.Add(SageFileType.SageGestionCommerciale100DriverName);
            ListSageFileType.Add(SageFileType.SageComptabilite100DriverName);
            ListSageFileType.Add(SageFileType.SageImmobilisations100DriverName);
            RaisePropertyChanged("ListSageFileType");

            InitDatasourceActif();
        }

        /// <summary>
        /// Defaults for a new entry: SqlServer with Windows authentication, the Gestion Commerciale
        /// Sage type, and ";" as delimiter with a header row. All text fields are empty, so
        /// validating the entry unchanged flags Title as required.
        /// </summary>
        private void InitDatasourceActif()
        {
            DsConfig o = new DsConfig();
            o.DsType = DataSourceType.SqlServer;
            o.Title = String.Empty;
            o.DbName = String.Empty;
            o.DbServerName = String.Empty;
            o.AuthenticationType = AuthenticationType.Windows;
            o.UserName = String.Empty;
            o.Password = String.Empty;
            o.SageType = SageFileType.SageGestionCommerciale100DriverName;
            o.File1 = String.Empty;
            o.File2 = String.Empty;
            o.ColumnDelimeter =";";
            o.ColumntHeader = true;
            o.FolderPath = String.Empty;

            SelectedDataSource = new DataSourceViewModel(o, this);

            RaisePropertyChanged("SelectedDataSourceType");
        }

        #endregion

        /// <summary>
        /// Delete DataSource
        /// </summary>
        public async void DeleteDataSource(DataSourceViewModel data)
        {
            try
            {
                // IsBusy is set before the confirmation prompt, so it stays set while the user
                // decides; the finally clears it on every path, including refusal.
                IsBusy = true;

                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous supprimer cette source des données ?"))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        // The service deletion runs on the worker; removing the row and resetting
                        // the selection are posted to the UI thread.
                        _service.DataManager.DeleteDataSource(data.Data);

                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // Finds the row by wrapper Id; if none matches, Remove receives null
                            // and returns false without changing the list.
                            ListDataSource.Remove(ListDataSource.Where(o => o.Id == data.Id).FirstOrDefault());

                            // When the deleted entry was selected, the selection is cleared and
                            // CancelData selects a new blank entry.
                            if (SelectedDataSource.Id == data.Id)
                            {
                                SelectedDataSource = null;

                                CancelData();
                            }
                        });
                    });

                    // Sent only after a confirmed deletion, through the default messenger.
                    Messenger.Default.Send<DataSourceMessage>(new DataSourceMessage("REFRESH_DATASOURCE_LIST"));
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
        /// Builds a checklist of every data list, sorted by Description in descending order, and
        /// checks an item when its Key appears in the mapping stored under the selected entry's
        /// Title.
        /// </summary>
        private async void ChargerMappingDataSourceDataList()
        {
            // Loads can overlap and end out of order: a load applies only while its entry is selected.
            var dataSource = SelectedDataSource;
            try
            {
                IsBusy = true;

                await Task.Factory.StartNew(() =>
                {
                    List<DataList> datalists = _service.DataManager.GetDataLists(null);
                    if (datalists != null)
                    {
                        // Query text is emptied on the fetched items before they are sorted; e.g.
                        // descriptions "B", "C", "A" come out as "C", "B", "A".
                        datalists.ForEach(o => o.Query = String.Empty);
                        datalists = datalists.OrderByDescending(o => o.Description).ToList();
                    }

                    List<string> mappingDl = new List<string>();
                    // With no selection the mapping stays empty, so every item starts unchecked.
                    if (dataSource != null)
                    {
                        mappingDl = _service.ConfigManager.GetDataListByDataSourceMapping(dataSource.Title);
                    }

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                if (dataSource != SelectedDataSource)
                    return;

                ListDataListSelected = new ObservableCollection<SelectedTitleViewModel>();
                // A null fetch result gives an empty checklist instead of an exception.
                foreach (DataList o in datalists ?? new List<DataList>())
                {
                    // List.Contains compares keys ordinally, so a stored key that differs only in
                    // letter case leaves the item unchecked.
                    ListDataListSelected.Add(new SelectedTitleViewModel(o.Title, o.Description, mappingDl.Contains(o.Key), o.Key));
                }

                RaisePropertyChanged("ListDataListSelected");
            
                });
            
                });
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
            finally
            {
                // Cleared when the background task ends; the checklist itself is posted to the UI
                // thread and may be applied afterwards.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Entries call this during validation to initialise the service and test their connection.
        /// </summary>
        public IBLService GetService()
        {
            return _service;
        }

        public GalaSoft.MvvmLight.Command.RelayCommand CloseTab { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Load { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Cancel { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Save { get; set; }

        private void CloseTabEvent()
        {
            // Broadcasts a ViewCloseMessage carrying Id; this class takes no further action
            // itself.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ViewCloseMessage(this.Id));
        }

        /// <summary>
        /// Discards edits by running InitData, which selects a new blank entry and so cancels the
        /// previous selection; errors are shown, not rethrown.
        /// </summary>
        private void CancelData()
        {
            try
            {
                InitData();
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private async void LoadData()
        {
            try
            {
                IsBusy = true;

                await Task.Factory.StartNew(() =>
                {
                    List<DsConfig> data = _service.DataManager.GetDataSources();

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // The new collection is announced before it is filled, so the binding
                        // attaches to it and then sees each Add as a collection change. Every
                        // record gets a new wrapper with a new Id.
                        ListDataSource = new ObservableCollection<DataSourceViewModel>();

                        RaisePropertyChanged("ListDataSource");

                        data.ForEach(o => ListDataSource.Add(new DataSourceViewModel(o, this)));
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
        /// Validation, including its connection test, runs inside the background task; when it
        /// finds errors nothing is saved and the entry's error lists drive the displayed messages.
        /// </summary>
        private async void SaveData()
        {
            try
            {
                IsBusy = true;

                bool haveErrors = false;

                await Task.Factory.StartNew(() =>
                {
                    SelectedDataSource.DataValidation();
                    if (SelectedDataSource.HasErrors)
                        haveErrors = true;

                    if (!haveErrors)
                    {
                        // A Title that differs from the snapshot's means a rename: the record
                        // under the old title is deleted before the current one is saved, e.g.
                        // renaming "A" to "B" deletes "A" and saves "B".
                        if (SelectedDataSource.Title != SelectedDataSource.GetOldData().Title)
                        {
                            _service.DataManager.DeleteDataSource(SelectedDataSource.GetOldData());

                            _service.DataManager.SaveDataSource(SelectedDataSource.Data);
                        }
                        else
                            _service.DataManager.SaveDataSource(SelectedDataSource.Data);


                        // Collects the Keys of checked items and stores them under the current
                        // Title.
                        List<String> dlList = new List<string>();
                        ListDataListSelected.ToList().Where(o => o.IsSelected).ToList().ForEach(o => dlList.Add(o.Key));

                        _service.ConfigManager.SaveDataSourceMapping(SelectedDataSource.Data.Title, dlList);

                        // InitData is posted to the UI thread, while LoadData is called from the
                        // worker and starts its own task, which posts the list update separately.
                        DispatcherHelper.CheckBeginInvokeOnUI(InitData);
                        LoadData();

                        // Sent only after a successful save.
                        Messenger.Default.Send<DataSourceMessage>(new DataSourceMessage("REFRESH_DATASOURCE_LIST"));
                    }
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
    }
}
