/*
 * Drives the main window: it builds the top menu, lists the data sources and the data lists of the
 * selected source, and opens, reselects and closes tabs in response to messages sent through the
 * MvvmLight Messenger. Outside design mode the constructor creates one BLService and hands it to
 * every tab view model it creates. Choosing a data source, directly or through LoadDataSources,
 * calls LoadDataList, which initialises the service with that source before reading its lists. Id
 * strings such as "2-1" or "2-6-" plus a key tie menu items, incoming messages and open tabs
 * together. Errors are shown through UITools rather than thrown.
 */
#region using

using EtiqPro.BL.Service;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.Common.ViewModel;
using EtiqPro.View.Other;
using EtiqPro.View.Label;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using EtiqPro.BL.Interface;
using EtiqPro.BL.Helpers;
using Pro.Licensing;

#endregion

namespace EtiqPro.ViewModel
{
    public sealed class ShellViewModel : ViewModelBase, ICloseable
    {
        /// <summary>
        /// Null in design mode. Every tab view model receives this same instance, and LoadDataList
        /// calls Init on it again whenever the selected data source changes.
        /// </summary>
        private IBLService _service;
        private ObservableCollection<MenuDataItem> _menuItems = new ObservableCollection<MenuDataItem>();
        private ObservableCollection<MenuDataListItem> _menuLeftItems = new ObservableCollection<MenuDataListItem>();
        private ITabViewModel _selectedTab;
        private DsConfig _selectedDs;

        #region propriétés
        public ObservableCollection<MenuDataItem> MenuItems { get { return _menuItems; } }
        public ObservableCollection<MenuDataListItem> MenuLeftItems { get { return _menuLeftItems; } }

        public ITabViewModel SelectedTab { get { return _selectedTab; } set { _selectedTab = value; RaisePropertyChanged("SelectedTab"); } }

        /// <summary>
        /// The setter always reloads the left-hand data list menu, even when the same source is
        /// assigned again.
        /// </summary>
        public DsConfig SelectedDs
        {
            get { return _selectedDs; }
            set
            {
                _selectedDs = value;
                RaisePropertyChanged("SelectedDs");
                LoadDataList();
            }
        }

        /// <summary>
        /// Created once in the constructor. Mode switches and Cleanup clear it in place, so a view
        /// bound to it keeps the same collection.
        /// </summary>
        public ObservableCollection<ITabViewModel> Tabs { get; set; }

        /// <summary>
        /// LoadDataSources replaces this collection with a new one and raises its change
        /// notification by hand, because the auto-property raises none itself.
        /// </summary>
        public ObservableCollection<DsConfig> DsItems { get; set; }
        #endregion

        /// <summary>
        /// Raised by CloseWindow only after the user confirms quitting.
        /// </summary>
        public event EventHandler<EventArgs> RequestClose;

        #region Contructor
        /// <summary>
        /// LoadMenus needs no service, so it runs before _service exists and also runs in the
        /// designer. LoadDataSources needs the service and the SelectedDs chain, so it runs last
        /// and only outside design mode.
        /// </summary>
        public ShellViewModel()
        {
            try
            {
                Tabs = new System.Collections.ObjectModel.ObservableCollection<ITabViewModel>();
                this.LoadMenus();

                if (!(IsInDesignMode))
                {
                    _service = new BLService();

                    Messenger.Default.Register<ViewOpenMessage>(this, ProcessTabOpen);
                    Messenger.Default.Register<ViewCloseMessage>(this, ProcessTabClose);
                    Messenger.Default.Register<DataSourceMessage>(this, ProcessDataSourceMessage);
                    Messenger.Default.Register<DataListMessage>(this, ProcessDataListMessage);
                    Messenger.Default.Register<ViewPrintPreviewMessage>(this, ProcessPrintPreviewMessage);

                    this.LoadDataSources();
                }
            }
            catch (Exception e)
            {
                // Any exception raised here is shown through UITools instead of propagating, so
                // construction still completes with whatever was set up before the failure.
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }
        #endregion

        #region Méthodes
        #region Chargement des données
        public void LoadDataSources()
        {
            // The work runs on the UI thread because it replaces a bound collection and changes
            // SelectedDs. DispatcherHelper runs it at once when already on that thread and queues
            // it otherwise.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var _dsList = _service.DataManager.GetDataSources();

                this.DsItems = new ObservableCollection<DsConfig>();
                _dsList.ForEach(o =>
                {
                    DsItems.Add(o);
                });

                // Selecting the first source triggers LoadDataList through the SelectedDs setter.
                // With no sources, SelectedDs keeps its previous value and the left menu is not
                // reloaded.
                if (this.DsItems.Count > 0)
                {
                    this.SelectedDs = DsItems.First();
                }

                RaisePropertyChanged("DsItems");
            });
        }

        /// <summary>
        /// Rebuilds the top menu from nothing on every call, which is how mode switches refresh it.
        /// Item ids follow a parent-child pattern, such as "1" with "1-1", "1-2" and "1-3". They
        /// are the same strings ProcessTabOpen matches, so changing an id here needs the matching
        /// change there.
        /// </summary>
        public void LoadMenus()
        {
            try
            {
                string uri;
                _menuItems.Clear();
                MenuDataItem itemMenu1 = new MenuDataItem("1", "Fichier", true, string.Empty, 0, 0);
                _menuItems.Add(itemMenu1);

                // Expert mode adds the Paramétrage and Etiquettes menus and their entries. Simple
                // mode gets only the Fichier entries and the help menu.
                if (ProgramHelper.Instance.IsModeExpert)
                {
                    MenuDataItem itemMenu2 = new MenuDataItem("2", "Paramétrage", true, string.Empty, 0, 0);
                    _menuItems.Add(itemMenu2);

                    MenuDataItem itemMenu3 = new MenuDataItem("3", "Etiquettes", true, string.Empty, 0, 0);
                    _menuItems.Add(itemMenu3);

                    MenuDataItem itemMenu11 = new MenuDataItem("1-1", "Mode simple", true, string.Empty, 16, 13);
                    itemMenu1.Children.Add(itemMenu11);
                    uri = "F1 M 23.7501,33.25L 34.8334,44.3333L 52.2499,22.1668L 56.9999,26.9168L 34.8334,53.8333L 19.0001,38L 23.7501,33.25 Z ";
                    // The string passed here goes to whichever mode entry is active. In expert
                    // mode "Mode expert" receives it and "Mode simple" gets an empty string, and
                    // the simple branch does the reverse.
                    MenuDataItem itemMenu12 = new MenuDataItem("1-2", "Mode expert", true, "F1 M 23.7501,33.25L 34.8334,44.3333L 52.2499,22.1668L 56.9999,26.9168L 34.8334,53.8333L 19.0001,38L 23.7501,33.25 Z ", 16, 13);
                    itemMenu1.Children.Add(itemMenu12);
                    uri = "F1 M 51.0071,19.0027L 51.0071,27.0038L 48.0067,27.0038L 48.0067,22.0031L 25.0035,22.0031L 25.0035,54.0075L 48.0067,54.0075L 48.0067,49.0068L 51.0071,49.0068L 51.0071,57.008L 22.1698,57.008L 22.0031,19.0027L 51.0071,19.0027 Z M 30.0042,35.0049L 45.2563,35.0049L 37.005,28.0039L 47.0066,28.0039L 58.5082,38.0053L 47.0066,48.0067L 37.005,48.0067L 45.2563,41.0057L 30.0042,41.0057L 30.0042,35.0049 Z";
                    MenuDataItem itemMenu13 = new MenuDataItem("1-3", "Quitter", true, uri, 16, 16);
                    itemMenu1.Children.Add(itemMenu13);

                    MenuDataItem itemMenu21 = new MenuDataItem("2-1", "Sources de données", true, "F1 M 38,19C 47.3888,19 55,21.0147 55,23.5038L 55,25.5C 55,27.9853 47.3888,30 38,30C 28.6112,30 21,27.9853 21,25.5L 21,23.5C 21,21.0147 28.6112,19 38,19 Z M 55,52.5C 55,54.9853 47.3888,57 38,57C 28.6112,57 21,54.9853 21,52.5L 21,46.5C 21,48.9853 28.6112,51 38,51C 47.384,51 54.9921,48.9874 55,46.5039L 55,52.5 Z M 55,43.5C 55,45.9853 47.3888,48 38,48C 28.6112,48 21,45.9853 21,43.5L 21,37.5C 21,39.9853 28.6112,42 38,42C 47.384,42 54.9921,39.9874 55,37.5038L 55,43.5 Z M 55,34.5C 55,36.9853 47.3888,39 38,39C 28.6112,39 21,36.9853 21,34.5L 21,28.5C 21,30.9853 28.6112,33 38,33C 47.384,33 54.9921,30.9874 55,28.5038L 55,34.5 Z ", 16, 16);
                    itemMenu2.Children.Add(itemMenu21);
                    MenuDataItem itemMenu23 = new MenuDataItem("2-3", "Options", true, "F1 M 38,23.5C 38.8643,23.5 39.7109,23.5756 40.5337,23.7206L 42.6275,18.5381L 48.1901,20.787L 46.0964,25.9692C 47.6473,27.0149 48.9851,28.3527 50.0308,29.9036L 55.213,27.8099L 57.4619,33.3725L 52.2794,35.4664C 52.4244,36.2891 52.5,37.1357 52.5,38C 52.5,38.8643 52.4244,39.7109 52.2794,40.5337L 57.4619,42.6275L 55.213,48.1901L 50.0308,46.0964C 49.0795,47.5073 47.8865,48.7418 46.5112,49.7405L 48.7844,54.8462L 43.3041,57.2891L 41.0307,52.1828C 40.0533,52.3906 39.0394,52.5 38,52.5C 37.1357,52.5 36.2891,52.4244 35.4664,52.2794L 33.3725,57.462L 27.8099,55.213L 29.9036,50.0309C 28.3527,48.9851 27.0149,47.6473 25.9691,46.0964L 20.787,48.1901L 18.538,42.6275L 23.7206,40.5336C 23.5756,39.7109 23.5,38.8643 23.5,38C 23.5,37.1357 23.5756,36.2891 23.7206,35.4664L 18.538,33.3725L 20.787,27.8099L 25.9691,29.9036C 26.9205,28.4927 28.1135,27.2582 29.4889,26.2594L 27.2157,21.1537L 32.6959,18.7109L 34.9694,23.8172C 35.9468,23.6094 36.9606,23.5 38,23.5 Z M 38,28C 32.4771,28 28,32.4772 28,38C 28,43.5229 32.4771,48 38,48C 43.5228,48 48,43.5229 48,38C 48,32.4772 43.5228,28 38,28 Z", 16, 16);
                    itemMenu2.Children.Add(itemMenu23);
                    MenuDataItem itemMenu22 = new MenuDataItem("2-2", "Imprimantes", true, "F1 M 25,27L 25,17L 51,17L 51,27L 47,27L 47,21L 29,21L 29,27L 25,27 Z M 16,28L 60,28L 60,51L 52,51L 52,46L 55,46L 55,33L 21,33L 21,46L 24,46L 24,51L 16,51L 16,28 Z M 25,39L 28,39L 28,52L 35,52L 35,59L 48,59L 48,39L 51,39L 51,62L 33,62L 25,54L 25,39 Z M 46,55L 38,55L 38,52L 46,52L 46,55 Z M 46,49L 30,49L 30,46L 46,46L 46,49 Z M 46,43L 30,43L 30,40L 46,40L 46,43 Z", 16, 16);
                    itemMenu2.Children.Add(itemMenu22);
                    MenuDataItem itemMenu24 = new MenuDataItem("2-4", "Liste de données", true, "F1 M 19,23L 27,23L 27,31L 19,31L 19,23 Z M 19,34L 27,34L 27,42L 19,42L 19,34 Z M 31,23L 57,23L 57,31L 31,31L 31,23 Z M 19,45L 27,45L 27,53L 19,53L 19,45 Z M 31,34L 57,34L 57,42L 31,42L 31,34 Z M 31,45L 57,45L 57,53L 31,53L 31,45 Z", 16, 16);
                    itemMenu2.Children.Add(itemMenu24);

                    MenuDataItem itemMenu31 = new MenuDataItem("3-1", "Gestion des étiquettes", true, "F1 M 19,19L 20.1875,19L 20.1875,57L 19,57L 19,19 Z M 22.1666,19L 23.75,19L 23.75,57L 22.1666,57L 22.1666,19 Z M 25.3333,19L 28.5,19L 28.5,57L 25.3333,57L 25.3333,19 Z M 30.0833,19L 31.6666,19L 31.6666,57L 30.0833,57L 30.0833,19 Z M 33.25,19L 34.0416,19L 34.0416,57L 33.25,57L 33.25,19 Z M 38,19L 42.75,19L 42.75,57L 38,57L 38,19 Z M 44.3333,19L 45.9166,19L 45.9166,57L 44.3333,57L 44.3333,19 Z M 50.6667,19L 53.8333,19L 53.8333,57L 50.6667,57L 50.6667,19 Z M 55.4167,19L 57,19L 57,57L 55.4167,57L 55.4167,19 Z M 47.5,19L 48.2917,19L 48.2917,57L 47.5,57L 47.5,19 Z ", 16, 16);
                    itemMenu3.Children.Add(itemMenu31);
                    uri = "F1 M 43,30L 50.75,30L 43,22.25L 43,30 Z M 52,34L 39,34L 39,21L 24,21L 24,45L 20,45L 20,17L 43.25,17L 56,29.75L 56,59L 34,59L 34,55L 52,55L 52,34 Z M 28,38L 33,38L 33,46L 41,46L 41,51L 33,51L 33,59L 28,59L 28,51L 20,51L 20,46L 28,46L 28,38 Z M 20,59L 20,52L 24,52L 24,55L 27,55L 27,59L 20,59 Z ";
                    // The id "3-2-0" is caught by the "3-2-" prefix test in ProcessTabOpen and
                    // opens an AddLabelViewModel.
                    MenuDataItem itemMenu320 = new MenuDataItem("3-2-0", "Nouvelle étiquette", true, uri, 13, 16);
                    itemMenu3.Children.Add(itemMenu320);
                }
                else
                {
                    MenuDataItem itemMenu11 = new MenuDataItem("1-1", "Mode simple", true, "F1 M 23.7501,33.25L 34.8334,44.3333L 52.2499,22.1668L 56.9999,26.9168L 34.8334,53.8333L 19.0001,38L 23.7501,33.25 Z ", 16, 13);
                    itemMenu1.Children.Add(itemMenu11);
                    uri = "";
                    MenuDataItem itemMenu12 = new MenuDataItem("1-2", "Mode expert", true, uri, 16, 13);
                    itemMenu1.Children.Add(itemMenu12);
                    uri = "F1 M 51.0071,19.0027L 51.0071,27.0038L 48.0067,27.0038L 48.0067,22.0031L 25.0035,22.0031L 25.0035,54.0075L 48.0067,54.0075L 48.0067,49.0068L 51.0071,49.0068L 51.0071,57.008L 22.1698,57.008L 22.0031,19.0027L 51.0071,19.0027 Z M 30.0042,35.0049L 45.2563,35.0049L 37.005,28.0039L 47.0066,28.0039L 58.5082,38.0053L 47.0066,48.0067L 37.005,48.0067L 45.2563,41.0057L 30.0042,41.0057L 30.0042,35.0049 Z";
                    MenuDataItem itemMenu13 = new MenuDataItem("1-3", "Quitter", true, uri, 16, 16);
                    itemMenu1.Children.Add(itemMenu13);
                }


                // The "?" menu with its licence and about entries is added in both modes, after
                // the mode-specific menus.
                MenuDataItem itemMenu4 = new MenuDataItem("4", "?", true, string.Empty, 0, 0);
                _menuItems.Add(itemMenu4);

                MenuDataItem itemMenu41 = new MenuDataItem("4-1", "Mettre à jour la licence", true, "M22,18V22H18V19H15V16H12L9.74,13.74C9.19,13.91 8.61,14 8,14A6,6 0 0,1 2,8A6,6 0 0,1 8,2A6,6 0 0,1 14,8C14,8.61 13.91,9.19 13.74,9.74L22,18M7,5A2,2 0 0,0 5,7A2,2 0 0,0 7,9A2,2 0 0,0 9,7A2,2 0 0,0 7,5Z", 16, 16);
                itemMenu4.Children.Add(itemMenu41);
                MenuDataItem itemMenu42 = new MenuDataItem("4-2", "À propos de EtiqPro", true, "M11,9H13V7H11M12,20C7.59,20 4,16.41 4,12C4,7.59 7.59,4 12,4C16.41,4 20,7.59 20,12C20,16.41 16.41,20 12,20M12,2A10,10 0 0,0 2,12A10,10 0 0,0 12,22A10,10 0 0,0 22,12A10,10 0 0,0 12,2M11,17H13V11H11V17Z", 16, 16);
                itemMenu4.Children.Add(itemMenu42);
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }

        /// <summary>
        /// Clears the left-hand list and, when a source is selected, fills it with one entry per
        /// data list of that source. With no selection the list stays empty.
        /// </summary>
        public void LoadDataList()
        {
            try
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MenuLeftItems.Clear();
                    if (this.SelectedDs != null)
                    {
                        // Init must run before GetDataLists so the service reads from the newly
                        // selected source.
                        _service.Init(this.SelectedDs);
                        var _list = _service.DataManager.GetDataLists(this.SelectedDs);
                        _list.ForEach(o =>
                        {
                            // Each entry gets the id "2-6-" plus the list key, so a key of 12
                            // gives "2-6-12". ProcessTabOpen's "2-6" prefix test matches that id
                            // and opens a DataViewModel for the list.
                            MenuLeftItems.Add(new MenuDataListItem("2-6-" + o.Key, o.Title, o));
                        });
                    }
                });
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }
        #endregion

        /// <summary>
        /// Unregisters every message handler of this instance, so no further messages reach it, and
        /// then closes all tabs.
        /// </summary>
        public override void Cleanup()
        {
            try
            {
                Messenger.Default.Unregister(this);
                Tabs.Clear();
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }

        #region Gestion des messages
        /// <summary>
        /// Ids are handled in a fixed order. Quit, the mode switches and the help dialogs come
        /// first because they open no tab. Then an already open tab with the same Id is reselected,
        /// and only after that is a new tab created. Moving the reselection check later would open
        /// duplicate tabs, and an id that matches nothing is ignored.
        /// </summary>
        private void ProcessTabOpen(ViewOpenMessage tabMessage)
        {
            try
            {
                #region Fermeture de l'application
                // CloseWindow asks for confirmation, and this method returns before the user
                // answers.
                if (tabMessage.TabId == "1-3")
                {
                    this.CloseWindow();
                    return;
                }
                #endregion

                #region Changement de mode
                // Switching to the mode that is already active does nothing. Otherwise all tabs
                // are closed and the menus are rebuilt: "1-1" in expert mode sets IsModeExpert to
                // false and drops the Paramétrage and Etiquettes menus.
                if (tabMessage.TabId == "1-1")
                {
                    if (!ProgramHelper.Instance.IsModeExpert)
                        return;

                    ProgramHelper.Instance.IsModeExpert = false;
                    Tabs.Clear();
                    this.LoadMenus();
                    return;
                }

                if (tabMessage.TabId == "1-2")
                {
                    if (ProgramHelper.Instance.IsModeExpert)
                        return;

                    ProgramHelper.Instance.IsModeExpert = true;
                    Tabs.Clear();
                    this.LoadMenus();
                    return;
                }
                #endregion

                #region « Aide ?»

                // The licence dialog is modal, so the licence is checked only after it closes. A
                // Trial licence sets IsDemo to true and any other type sets it to false, while a
                // null result leaves IsDemo as it was.
                if (tabMessage.TabId == "4-1")
                {
                    var _licensingManagerLocal = LicenceHelper.Instance.LicensingManager;
                    LicenceView _a = new LicenceView();


                    _a.ShowDialog();

                    Portable.Licensing.License _license = _licensingManagerLocal.CheckLicense();
                    if (_license != null)
                        ProgramHelper.Instance.IsDemo = (_license.Type == Portable.Licensing.LicenseType.Trial ? true : false);

                    return;
                }

                if (tabMessage.TabId == "4-2")
                {
                    About _about = new About();
                    _about.ShowDialog();
                    return;
                }
                #endregion

                // Reselection works only when the tab's Id equals the incoming TabId, and with
                // several matches the first is used.
                ITabViewModel _item = Tabs.Where(o => o.Id == tabMessage.TabId).FirstOrDefault();
                if (_item != null)
                {
                    this.SelectedTab = _item;
                    return;
                }

                #region Paramétrage
                // Each branch adds the new tab, selects it and returns, and each one passes the
                // shared service to the new view model.
                if (tabMessage.TabId == "2-1")
                {
                    DataSourcesViewModel _result = new DataSourcesViewModel(_service);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                if (tabMessage.TabId == "2-3")
                {
                    ParametersViewModel _result = new ParametersViewModel(_service);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                if (tabMessage.TabId == "2-2")
                {
                    ListPrintParamViewModel _result = new ListPrintParamViewModel(_service);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                if (tabMessage.TabId == "2-4")
                {
                    DataListManagerViewModel _result = new DataListManagerViewModel(_service);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }

                // Prefix tests let one handler cover many data lists. Ids starting with "2-5" or
                // "2-6" bring their list in tabMessage.DataList, and the new tab receives it.
                if (tabMessage.TabId.StartsWith("2-5"))
                {
                    AddDataListViewModel _result = new AddDataListViewModel(_service, tabMessage.DataList);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                if (tabMessage.TabId.StartsWith("2-6"))
                {
                    DataViewModel _result = new DataViewModel(_service, tabMessage.DataList);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                #endregion

                #region Gestion des étiquettes
                if (tabMessage.TabId == "3-1")
                {
                    LabelManagerViewModel _result = new LabelManagerViewModel(_service);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                // Any id starting with "3-2-", such as the menu's "3-2-0", opens a label editor
                // for tabMessage.Label.
                if (tabMessage.TabId.StartsWith("3-2-"))
                {
                    AddLabelViewModel _result = new AddLabelViewModel(_service, tabMessage.Label);
                    Tabs.Add(_result);
                    this.SelectedTab = _result; return;
                }
                #endregion
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }

        /// <summary>
        /// Removes only the first tab with the matching Id, and an unknown id leaves Tabs
        /// unchanged.
        /// </summary>
        private void ProcessTabClose(ViewCloseMessage tabMessage)
        {
            try
            {
                var _item = Tabs.Where(o => o.Id == tabMessage.TabId).FirstOrDefault();
                if (_item != null)
                {
                    Tabs.Remove(_item);
                }
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }

        /// <summary>
        /// Only the exact text "REFRESH_DATASOURCE_LIST" reloads the sources, and any other text is
        /// ignored. Reloading selects the first source again and so also rebuilds the data list
        /// menu.
        /// </summary>
        private void ProcessDataSourceMessage(DataSourceMessage message)
        {
            try
            {
                if (message.Message == "REFRESH_DATASOURCE_LIST")
                    this.LoadDataSources();
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }

        /// <summary>
        /// Only the exact text "REFRESH" reloads the data list menu for the currently selected
        /// source.
        /// </summary>
        private void ProcessDataListMessage(DataListMessage message)
        {
            try
            {
                if (message.Message == "REFRESH")
                    this.LoadDataList();
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }

        /// <summary>
        /// As an async void method it returns to its caller at the await. It raises RequestClose
        /// later, only if the user confirms and a handler is attached.
        /// </summary>
        private async void CloseWindow()
        {
            if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous quitter l'application ?"))
            {
                if (RequestClose != null)
                    RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// "PRINT" prints at once with the message's label, data and printer, while "PREVIEW" opens
        /// a modal preview instead. Any other text does nothing.
        /// </summary>
        private void ProcessPrintPreviewMessage(ViewPrintPreviewMessage message)
        {
            try
            {
                if (message.Message == "PRINT")
                {
                    LabelHelper.PrintLabel(message.Label, message.Data, message.Printer);
                }
                else if (message.Message == "PREVIEW")
                {
                    // Owning the preview by the main window keeps it above that window, and
                    // ShowDialog blocks until the preview closes.
                    LabelPreviewView labelPreview = new LabelPreviewView(message.Data, message.Label)
                    {
                        Owner = Application.Current.MainWindow
                    };

                    labelPreview.ShowDialog();
                }
            }
            catch (Exception e)
            {
                UITools.Instance.ShowMessageErrorAsync(e);
            }
        }
        #endregion
        #endregion
    }
}
