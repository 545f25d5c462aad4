/*
 * Backs one tab that shows a data list as a grid, with printing and preview of its checked rows.
 * Loading fetches the rows, the printers and the labels on a worker task, then assigns them on the
 * UI thread and finishes with SetDataListParam, which restores the printer and label saved for the
 * list. A non-null selection made through the properties is written back by SaveDataListParam.
 * Edits to the grid itself, such as quantities and check marks, are sent to the view as
 * DataViewMessage with Id as the token. Print and preview build a filtered copy of Data and
 * broadcast it. Printer, label and data-list messages trigger refreshes until CloseTabEvent
 * unregisters the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using EtiqPro.BL;
using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.Common.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace EtiqPro.ViewModel
{
    /// <summary>
    /// View model principal dans le ContentControl
    /// </summary>
    public sealed class DataViewModel : ViewModelBase, ITabViewModel
    {
        #region fields
        /// <summary>
        /// Supplies the grid rows, the printer settings, the labels for a list key, and the saved
        /// printer and label keys for each list.
        /// </summary>
        IBLService _service;
        /// <summary>
        /// Its Key builds Id, selects the labels and keys the saved parameters, and its Filename is
        /// matched against incoming DataListMessage. A REFRESH replaces it.
        /// </summary>
        DataList _dataList;
        bool _isBusy;
        bool _quantityVisible;
        int? _quantity;
        /// <summary>
        /// SetDataListParam assigns this field and _selectedLabel directly, so restoring a saved
        /// choice does not call SaveDataListParam. Only the property setters save.
        /// </summary>
        public PrintSettings _selectedPrinter;
        public Label _selectedLabel;
        #endregion

        #region properties
        /// <summary>
        /// Identifiant de la view
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Titre de l'onglet
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Read live from _dataList, so LoadData raises DisplayName after a REFRESH has
                // swapped the list.
                return _dataList.Title;
            }
        }

        /// <summary>
        /// Données de la grille
        /// </summary>
        public DataTable Data
        {
            get;
            set;
        }

        /// <summary>
        /// Indique que la view est en traitement
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                // Raises only on a real change, so repeated busy flags from overlapping loads do
                // not re-notify.
                if (value != _isBusy)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Indique si la Windows popup de saisie quantite est visible
        /// </summary>
        public bool QuantityVisible
        {
            get
            {
                return _quantityVisible;
            }
            set
            {
                // Unlike IsBusy, this raises even when the value is unchanged.
                _quantityVisible = value;
                RaisePropertyChanged("QuantityVisible");
            }
        }

        /// <summary>
        /// Quantite a imprimer choisie dans la popup
        /// </summary>
        public int? Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
                RaisePropertyChanged("Quantity");
            }
        }

        /// <summary>
        /// Liste des imprimantes
        /// </summary>
        public List<PrintSettings> ListPrinters { get; set; }

        /// <summary>
        /// Imprimante sélectionnée
        /// </summary>
        public PrintSettings SelectedPrinter
        {
            get
            {
                return _selectedPrinter;
            }
            set
            {
                // A null comes from a combo whose list was replaced: the selection and the saved
                // choice stay, and SetDataListParam picks them again in the new list.
                if (value == null)
                    return;
                _selectedPrinter = value;
                // Saves both keys at once, so the label key comes from the current _selectedLabel.
                SaveDataListParam();
            }
        }

        /// <summary>
        /// Liste des etiquettes
        /// </summary>
        public List<Label> ListLabels { get; set; }

        /// <summary>
        /// Etiquette sélectionnée
        /// </summary>
        public Label SelectedLabel
        {
            get
            {
                return _selectedLabel;
            }
            set
            {
                // Same rule as SelectedPrinter: a null is ignored and nothing is saved.
                if (value == null)
                    return;
                _selectedLabel = value;
                SaveDataListParam();
            }
        }
        #endregion

        #region ctor
        /// <summary>
        /// Creates no commands, registers for no messages and loads nothing, and leaves Id null.
        /// </summary>
        public DataViewModel()
        {
            _service = new BL.Service.FakeBLService();
            _dataList = new DataList();
            _dataList.Title = "Fournisseurs";
        }

        public DataViewModel(IBLService service, DataList dataList)
        {
            //initialisation
            _service = service;
            _dataList = dataList;
            // For a key "ABC" this gives "2-6-ABC". Id is also the messenger token, so only
            // receivers registered with the same token get this tab's DataViewMessage.
            Id = "2-6-" + _dataList.Key;

            //init command
            CloseTab = new RelayCommand(CloseTabEvent);
            // These registrations stay active until CloseTabEvent calls Unregister.
            Messenger.Default.Register<PrinterMessage>(this, ProcessPrinterMessage);
            Messenger.Default.Register<DataListMessage>(this, ProcessDataListMessage);
            Messenger.Default.Register<LabelMessage>(this, ProcessLabelMessage);
            // 1 is the resting value: HideQtyWindow and SetQty both reset it to 1 after use.
            Quantity = 1;

            Load = new RelayCommand(LoadData);
            ShowQtyWindow = new RelayCommand(() =>
                {
                    QuantityVisible = true;
                    // The view registered under this Id is expected to move focus into the
                    // quantity popup.
                    Messenger.Default.Send(new DataViewMessage("SET_QTY_FOCUS", 0), Id);
                });
            HideQtyWindow = new RelayCommand(() =>
                {
                    QuantityVisible = false;
                    Quantity = 1;
                });
            SetQty = new RelayCommand(() =>
                {
                    QuantityVisible = false;
                    // A null quantity is sent as 0.
                    Messenger.Default.Send(new DataViewMessage("SET_QTY", Quantity.GetValueOrDefault()), Id);
                    Quantity = 1;
                });
            SetQuantity1 = new RelayCommand(() =>
                {
                    Messenger.Default.Send(new DataViewMessage("SET_QTY1", 1), Id);
                });
            Print = new RelayCommand(PrintData);
            Preview = new RelayCommand(PreviewData);
            // The bool parameter comes from the binding and is forwarded unchanged as the new
            // check state.
            CheckPrint = new RelayCommand<bool>((o)
                => Messenger.Default.Send(new DataViewMessage("SET_TO_PRINT", o), Id));
            CheckPrintSelection = new RelayCommand(() =>
                {
                    Messenger.Default.Send(new DataViewMessage("CHECK_SELECTED"), Id);
                });
            UnCheckPrintSelection = new RelayCommand(() =>
                {
                    Messenger.Default.Send(new DataViewMessage("UNCHECK_SELECTED"), Id);
                });
            PrintSelection = new RelayCommand(() =>
                {
                    Messenger.Default.Send(new DataViewMessage("PRINT_SELECTED"), Id);
                });
            PreviewSelection = new RelayCommand(() =>
                {
                    Messenger.Default.Send(new DataViewMessage("PREVIEW_SELECTED"), Id);
                });

            //chargement des données
            LoadData();
        }
        #endregion

        #region bind commands
        public RelayCommand CloseTab { get; set; }

        public RelayCommand Load { get; set; }

        /// <summary>
        /// Affiche la Windows popup de saisie quantite
        /// </summary>
        public RelayCommand ShowQtyWindow { get; set; }

        /// <summary>
        /// Masque la Windows popup de saisie quantite
        /// </summary>
        public RelayCommand HideQtyWindow { get; set; }

        /// <summary>
        /// Set la quantite a imprimer choisie dans la popup pour chaque ligne de la grille
        /// </summary>
        public RelayCommand SetQty { get; set; }

        /// <summary>
        /// Remet la quantites a 1 pour chaque ligne de la grille
        /// </summary>
        public RelayCommand SetQuantity1 { get; set; }

        /// <summary>
        /// Imprime les données
        /// </summary>
        public RelayCommand Print { get; set; }

        /// <summary>
        /// Affiche l'aperçu avant impression
        /// </summary>
        public RelayCommand Preview { get; set; }

        /// <summary>
        /// Coche un item dans la grille de données
        /// </summary>
        public RelayCommand<bool> CheckPrint { get; set; }

        /// <summary>
        /// Coche tous les items dans la grille de données
        /// </summary>
        public RelayCommand CheckPrintSelection { get; set; }

        /// <summary>
        /// Décoche tous les items dans la grille de données
        /// </summary>
        public RelayCommand UnCheckPrintSelection { get; set; }

        /// <summary>
        /// Imprime les items sélectionnés dans la grille de données
        /// </summary>
        public RelayCommand PrintSelection { get; set; }

        /// <summary>
        /// Aperçu des items sélectionnés dans la grille de données
        /// </summary>
        public RelayCommand PreviewSelection { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// Fermeture de la fenetre courante
        /// </summary>
        void CloseTabEvent()
        {
            // Unregisters first so the closing tab stops reacting to refresh messages, then asks
            // for the view to be closed.
            Messenger.Default.Unregister(this);
            Messenger.Default.Send(new ViewCloseMessage(Id));
        }

        /// <summary>
        /// Chargement des donnees de la grille via le service
        /// </summary>
        async void LoadData()
        {
            try
            {
                IsBusy = true;
                // The three service calls run off the UI thread. An exception from any of them
                // surfaces through the await and is shown by the catch.
                await Task.Factory.StartNew(() =>
                {
                    var dt = _service.DataManager.GetDataRows(_dataList);
                    var printers = _service.ConfigManager.GetPrintSettings();
                    var data = _service.LabelManager.GetLabels(_dataList.Key);
                    // SetDataListParam runs last because it searches ListPrinters and ListLabels,
                    // which must already hold the new lists.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Needed after a REFRESH, when _dataList may be a new object with a
                        // different Title.
                        RaisePropertyChanged("DisplayName");
                        Data = dt;
                        RaisePropertyChanged("Data");
                        ListPrinters = printers;
                        RaisePropertyChanged("ListPrinters");
                        ListLabels = data;
                        RaisePropertyChanged("ListLabels");
                        SetDataListParam();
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
        /// Aperçu avant impression
        /// </summary>
        async void PreviewData()
        {
            // Preview needs only a label. With none selected the command does nothing.
            if (SelectedLabel != null)
            {
                try
                {
                    IsBusy = true;
                    await Task.Factory.StartNew(() =>
                    {
                        var data = GetDataPreview();
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // An empty result sends nothing and shows no message, unlike
                            // PrintData.
                            if (data.Rows.Count > 0)
                            {
                                Messenger.Default.Send(new ViewPrintPreviewMessage("PREVIEW", data, SelectedLabel));
                            }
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
        }

        /// <summary>
        /// Impression
        /// </summary>
        async void PrintData()
        {
            // Printing needs both a printer and a label. Otherwise the command does nothing.
            if (SelectedPrinter != null 
                && SelectedLabel != null)
            {
                try
                {
                    IsBusy = true;
                    await Task.Factory.StartNew(() =>
                    {
                        // Reads Data from the worker thread and expands each checked row by its
                        // quantity.
                        var data = GetDataPrint();
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            if (data.Rows.Count > 0)
                            {
                                Messenger.Default.Send(new ViewPrintPreviewMessage("PRINT", data, SelectedLabel, SelectedPrinter));
                                // The view is told to clear check marks only after a print message
                                // was actually sent.
                                Messenger.Default.Send(new DataViewMessage("CLEAR_CHECKED"), Id);
                            }
                            else
                            {
                                UITools.Instance.ShowMessageErrorAsync("Pas de données à imprimer.");
                            }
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
        }

        async void ProcessPrinterMessage(PrinterMessage message)
        {
            try
            {
                // Any other message text is ignored.
                if (message.Message == "REFRESH")
                {
                    await Task.Factory.StartNew(() =>
                    {
                        var printers = _service.ConfigManager.GetPrintSettings();
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ListPrinters = printers;
                            // Reselects the saved printer in the new list, or the first one,
                            // before the list change is raised.
                            this.SetDataListParam();
                            RaisePropertyChanged("ListPrinters");
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void ProcessDataListMessage(DataListMessage message)
        {
            try
            {
                // Tabs are matched by Filename, so only the tab showing that list reacts. A
                // message without a DataList is ignored.
                if (message.DataList != null 
                    && _dataList.Filename == message.DataList.Filename)
                {
                    if (message.Message == "REFRESH")
                    {
                        // Takes the data list returned by UITools.CopyObject and reloads
                        // everything, including the title.
                        _dataList = UITools.CopyObject(message.DataList);
                        LoadData();
                    }
                    else if (message.Message == "DELETE")
                    {
                        // A deleted list closes its tab through the same path as the close
                        // command.
                        CloseTabEvent();
                    }
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        async void ProcessLabelMessage(LabelMessage message)
        {
            try
            {
                if (message.Message == "REFRESH")
                {
                    await Task.Factory.StartNew(() =>
                    {
                        // Labels are fetched for the current list key, which may have changed
                        // after a REFRESH.
                        var data = _service.LabelManager.GetLabels(_dataList.Key);
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ListLabels = data;
                            this.SetDataListParam();
                            RaisePropertyChanged("ListLabels");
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
        /// Extraction des données pour impression
        /// </summary>
        DataTable GetDataPrint()
        {
            // Clone copies only the schema. Each qualifying row is imported QUANTITE times: CHECK
            // true and QUANTITE 3 give three identical rows. CHECK false, a QUANTITE of 0 or
            // below, or DBNull give none.
            var tmp = Data.Clone();
            int q = 1;
            foreach (DataRow row in Data.Rows)
            {
                // DBNull is tested before each Convert call, since Convert.ToBoolean and
                // Convert.ToInt32 throw on DBNull. A missing CHECK or QUANTITE column throws, and
                // PrintData reports the error.
                if (row["CHECK"] != DBNull.Value
                    && Convert.ToBoolean(row["CHECK"])
                    && row["QUANTITE"] != null
                    && row["QUANTITE"] != DBNull.Value
                    && Convert.ToInt32(row["QUANTITE"]) > 0)
                {
                    q = Convert.ToInt32(row["QUANTITE"]);
                    for (int i = 0; i < q; i++)
                    {
                        tmp.ImportRow(row);
                    }
                }
            }
            return tmp;
        }

        /// <summary>
        /// Extraction des données pour preview
        /// </summary>
        DataTable GetDataPreview()
        {
            // Preview imports each checked row once, whatever its quantity.
            var tmp = Data.Clone();
            foreach (DataRow row in Data.Rows)
            {
                if (row["CHECK"] != DBNull.Value
                    && Convert.ToBoolean(row["CHECK"]))
                {
                    tmp.ImportRow(row);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Charge et affecte les paramètres d'impression pour la datalist courante
        /// </summary>
        void SetDataListParam()
        {
            // Any exception, such as a null list or parameter object, is swallowed and leaves the
            // current selection as it was.
            try
            {
                if (_service != null && _dataList != null)
                {
                    //lecture du fichier
                    var param = _service.ConfigManager.GetDataListParam(_dataList.Key);

                    //content
                    var printer = ListPrinters.Where(o => o.Title == param.PrinterKey).FirstOrDefault();
                    // The printer is matched by Title against the saved PrinterKey. With no match
                    // the first printer is taken. With an empty list the previous selection stays.
                    if (printer != null)
                    {
                        _selectedPrinter = printer;
                    }
                    else
                    {
                        if (ListPrinters.Count > 0)
                        {
                            _selectedPrinter = ListPrinters.FirstOrDefault();
                        }
                    }

                    // The label is matched by Key against the saved LabelKey, with the same
                    // fallback to the first label.
                    var label = ListLabels.Where(o => o.Key == param.LabelKey).FirstOrDefault();
                    if (label != null)
                    {
                        _selectedLabel = label;
                    }
                    else
                    {
                        if (ListLabels.Count > 0)
                        {
                            _selectedLabel = ListLabels.FirstOrDefault();
                        }
                    }

                    //rafraichit l'IHM
                    RaisePropertyChanged("SelectedPrinter");
                    // Both notifications are raised even if nothing changed, so bound combos
                    // re-read the fields after their lists were replaced.
                    RaisePropertyChanged("SelectedLabel");
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Sauvegarde des paramètres d'impression pour la datalist courante
        /// </summary>
        void SaveDataListParam()
        {
            // A failure while saving is swallowed, so the selection stays changed in memory
            // without being stored.
            try
            {
                if (_service != null && _dataList != null)
                {
                    // A missing selection is stored as an empty key, which SetDataListParam then
                    // resolves to the first entry if no title or key equals it.
                    var printerKey = _selectedPrinter == null
                        ? string.Empty
                        : _selectedPrinter.Title;
                    var labelKey = _selectedLabel == null
                        ? string.Empty
                        : _selectedLabel.Key;
                    // Both keys are always written together under the list key.
                    _service.ConfigManager.SaveDataListParam(_dataList.Key, new DataListParam(printerKey, labelKey));
                }
            }
            catch
            { }
        }
        #endregion
    }
}
