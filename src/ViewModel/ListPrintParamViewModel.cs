/*
 * Backs a tab that lists saved printer profiles and edits one of them at a time. Loading reads the
 * installed Windows printers and the stored profiles on a background task, then rebuilds
 * ListPrintParam and Printers on the UI thread. Saving validates the selected profile, writes the
 * whole list back through the service's ConfigManager, resets the editor to a blank profile and
 * reloads. Deleting writes back every profile except the chosen one. After a save or a delete, a
 * PrinterMessage "REFRESH" is broadcast through the MVVM Light Messenger.
 */
using EtiqPro.BL.Interface;
using EtiqPro.BL.Service;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.Common.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;

namespace EtiqPro.ViewModel
{
    public sealed class ListPrintParamViewModel : ViewModelBase, EtiqPro.Common.ITabViewModel
    {
        /// <summary>
        /// Its ConfigManager both reads and writes the full list of PrintSettings; each save
        /// replaces the stored list with the one passed in.
        /// </summary>
        private IBLService _service;
        private bool _isBusy;

        #region Proprietes
        /// <summary>
        /// Sent in the ViewCloseMessage when the tab is closed. The service constructor sets it to
        /// "2-2"; the parameterless constructor leaves it null.
        /// </summary>
        public string Id { get; set; }

        public string DisplayName
        {
            get { return "Imprimantes"; }
        }

        /// <summary>
        /// A new list is assigned on each load, so the change is announced with an explicit
        /// RaisePropertyChanged.
        /// </summary>
        public List<string> Printers { get; set; }

        private PrintParamViewModel _selectedPrintParam;

        /// <summary>
        /// Replaced by a new collection on each load rather than cleared, which is why LoadData
        /// raises its change notification itself.
        /// </summary>
        public ObservableCollection<PrintParamViewModel> ListPrintParam { get; set; }

        public PrintParamViewModel SelectedPrintParam
        {
            get { return _selectedPrintParam; }
            set
            {
                // A reference comparison, so assigning the same view model again raises no
                // notification.
                if (value == _selectedPrintParam)
                    return;

                _selectedPrintParam = value;
                RaisePropertyChanged("SelectedPrintParam");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value == _isBusy)
                    return;

                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
        #endregion

        #region Constructeur
        /// <summary>
        /// Builds a sample selected profile and loads from FakeBLService; commands and Id are not
        /// set by this constructor.
        /// </summary>
        public ListPrintParamViewModel()
        {
            _service = new FakeBLService();
            IsBusy = false;
            SelectedPrintParam = new PrintParamViewModel(new PrintSettings() { Dpi = 203, IsDefault = true, Language = Neodynamic.SDK.Printing.ProgrammingLanguage.TSPL, NetworkIPAddress = string.Empty, NetworkPort = 12345, Orientation = Neodynamic.SDK.Printing.PrintOrientation.Portrait, PrinterName = "TSC-255", PrinterType = Neodynamic.SDK.Printing.CommunicationType.MsPrinterDriver, Title = "DEFAUT" }, this);
            LoadData();
        }

        /// <summary>
        /// InitData must run before LoadData because LoadData reads SelectedPrintParam.GetOldData()
        /// to rebind the selection.
        /// </summary>
        public ListPrintParamViewModel(IBLService service)
        {
            _service = service;

            Id = "2-2";

            #region Commandes
            CloseTab = new RelayCommand(CloseTabEvent);
            Load = new RelayCommand(LoadData);
            Cancel = new RelayCommand(CancelData);
            Save = new RelayCommand(SaveData);
            #endregion Commandes

            InitData();
            LoadData();
        }
        #endregion

        #region Methodes

        private void InitData()
        {
            InitPrintParamActif();            
        }

        private void InitPrintParamActif()
        {
            // A blank driver profile at 203 dpi. Its empty title matches no saved profile in
            // LoadData unless one is also untitled, so the editor stays on this new profile and a
            // save appends it.
            SelectedPrintParam = new PrintParamViewModel(new PrintSettings() { Dpi = 203, IsDefault = false, Language = Neodynamic.SDK.Printing.ProgrammingLanguage.TSPL, NetworkIPAddress = string.Empty, NetworkPort = 00, Orientation = Neodynamic.SDK.Printing.PrintOrientation.Portrait, PrinterName = string.Empty, PrinterType = Neodynamic.SDK.Printing.CommunicationType.MsPrinterDriver, Title = string.Empty }, this);
        }

        /// <summary>
        /// Runs only after the user confirms. It rebuilds the list without the given profile, saves
        /// it, then resets the editor and reloads.
        /// </summary>
        public async void DeletePrinter(PrintParamViewModel data)
        {
            try
            {
                IsBusy = true;

                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous supprimer cette imprimante ?"))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        var list = new List<PrintSettings>();
                        // Ids are Guids made per view model instance, so only this exact entry is
                        // dropped.
                        ListPrintParam.Where(o => o.Id != data.Id).ToList().ForEach(o => { list.Add(o.Data); });
                        _service.ConfigManager.SavePrintSetting(list);
                        CancelData();
                        LoadData();
                        Messenger.Default.Send<PrinterMessage>(new PrinterMessage("REFRESH"));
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

        #endregion

        #region Commandes

        public IBLService GetService()
        {
            return _service;
        }

        public RelayCommand CloseTab { get; set; }
        public RelayCommand Load { get; set; }
        public RelayCommand Cancel { get; set; }
        public RelayCommand Save { get; set; }

        void CloseTabEvent()
        {
            // Carries this tab's Id so the receiver can tell which view to close.
            Messenger.Default.Send<ViewCloseMessage>(new ViewCloseMessage(Id));
        }

        /// <summary>
        /// Discards edits. List entries write straight into their Data objects, so reloading from
        /// storage is what replaces in-place changes with the saved values.
        /// </summary>
        void CancelData()
        {
            try
            {
                InitData();
                LoadData();
            }
            catch (Exception Ex)
            {
                UITools.Instance.ShowMessageErrorAsync(Ex);
            }
        }

        /// <summary>
        /// Exceptions from the background work come back at the await and are shown through
        /// ShowMessageErrorAsync.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                IsBusy = true;
                await Task.Factory.StartNew(() =>
            {
                var printersTmp = PrinterSettings.InstalledPrinters;
                var data = _service.ConfigManager.GetPrintSettings();
                // Collections bound to the view are replaced on the UI thread, while the slower
                // printer enumeration and settings read stay on the background task.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                   {
                       ListPrintParam = new ObservableCollection<PrintParamViewModel>();
                       data.ForEach(o => { ListPrintParam.Add(new PrintParamViewModel(o, this)); });
                       RaisePropertyChanged("ListPrintParam");
                       // The profile being edited becomes its reloaded entry (profiles are known by
                       // title), so a later save replaces it instead of appending it again.
                       SelectedPrintParam = ListPrintParam.Where(o => o.Title == SelectedPrintParam.GetOldData().Title).FirstOrDefault() ?? SelectedPrintParam;
                       // InstalledPrinters yields printer names, which are copied into a list the
                       // view can bind to.
                       Printers = new List<string>();
                       foreach (var item in printersTmp)
                       {
                           Printers.Add(item.ToString());
                       }
                       RaisePropertyChanged("Printers");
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

        private async void SaveData()
        {
            try
            {
                IsBusy = true;
                bool haveErrors = false;
                // haveErrors is captured by the lambda, so the task sets it for the code that
                // follows inside the same task.
                await Task.Factory.StartNew(() =>
            {

                // Validation compares titles against ListPrintParam, so duplicates are found
                // against the currently loaded profiles.
                SelectedPrintParam.DataValidation();
                if (SelectedPrintParam.HasErrors)
                {
                    haveErrors = true;
                }

                if (!haveErrors)
                {
                    if (SelectedPrintParam.Data.IsDefault)
                    {
                        // The IsDefault setter writes into each entry's Data, so only the selected
                        // profile is stored as default.
                        ListPrintParam.Where(o => o.Id != SelectedPrintParam.Id).ToList().ForEach(o => { o.IsDefault = false; });
                    }
                    var data = new List<PrintSettings>();
                    // A profile chosen through Edit is the same instance held in the list, so its
                    // edits are already included here.
                    ListPrintParam.ToList().ForEach(o => { data.Add(o.Data); });

                    // A new profile is not in the list and is appended. For example, with three
                    // saved profiles, four are written.
                    if (ListPrintParam.Where(o => o.Id == SelectedPrintParam.Id).FirstOrDefault() == null)
                    {
                        data.Add(SelectedPrintParam.Data);
                    }
                    _service.ConfigManager.SavePrintSetting(data);
                    // The editor is reset first so the reload's title lookup, using an empty
                    // title, leaves the blank profile selected.
                    InitData();
                    LoadData();
                    Messenger.Default.Send<PrinterMessage>(new PrinterMessage("REFRESH"));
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
        #endregion

    }
}
