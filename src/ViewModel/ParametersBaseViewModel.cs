using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualBasic.FileIO;
using GalaSoft.MvvmLight;
using System.IO;
using GalaSoft.MvvmLight.Command;

namespace EtiqPro.ViewModel
{
    /// <summary>
    /// ViewModel des paramètres base EtiqPro (ResetQty, Data)
    /// </summary>
    public sealed class ParametersBaseViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        #region fields
        private ParametersViewModel parent;
        BaseConfig data;
        /// <summary>
        /// Snapshot of the last loaded or saved configuration. Cancel restores it, and SaveData
        /// compares against it to detect a new data folder.
        /// </summary>
        BaseConfig oldData;
        Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        object _lock = new object();
        #endregion

        #region properties

        public bool ResetQty
        {
            get
            {
                return data.ResetQty;
            }
            set
            {
                data.ResetQty = value;
                RaisePropertyChanged("ResetQty");
            }
        }

        /// <summary>
        /// Path des data stockées - optionnel - si rempli, copie requise
        /// </summary>
        public string DataFolderPath
        {
            get
            {
                // An empty stored path shows the default data path. Validation reads this
                // property, so an empty stored value is checked against the default path.
                if (string.IsNullOrEmpty(data.DataFolderPath))
                {
                    return FileHelper.GetDataPath();
                }
                else
                {
                    return data.DataFolderPath;
                }
            }
            set
            {
                data.DataFolderPath = value;
                RaisePropertyChanged("DataFolderPath");
            }
        }

        public RelayCommand Load { get; set; }

        public RelayCommand Save { get; set; }

        public RelayCommand Cancel { get; set; }

        public RelayCommand OpenFolder { get; set; }
        #endregion

        public ParametersBaseViewModel(ParametersViewModel parent)
        {
            this.parent = parent;

            Load = new RelayCommand(LoadData);
            Save = new RelayCommand(SaveData);
            Cancel = new RelayCommand(CancelData);
            OpenFolder = new RelayCommand(OpenFolderData);
        }

        void CancelData()
        {
            try
            {
                //enleve les modifications
                data = UITools.CopyObject(oldData);
                // Both properties are raised because the whole configuration object was replaced.
                RaisePropertyChanged("ResetQty");
                RaisePropertyChanged("DataFolderPath");
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        /// <summary>
        /// Charge les données
        /// </summary>
        void LoadData()
        {
            try
            {
                data = parent.GetService().ConfigManager.GetBaseConfiguration();
                oldData = UITools.CopyObject(data);
                RaisePropertyChanged("ResetQty");
                RaisePropertyChanged("DataFolderPath");
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        async void SaveData()
        {
            try
            {
                parent.IsBusy = true;
                bool haveErrors = false;
                // Validation runs on a worker thread. Its result is copied out so the folder copy
                // and save happen back on the calling context.
                await Task.Factory.StartNew(() =>
                    {
                        DataValidation();
                        if (HasErrors)
                        {
                            haveErrors = true;
                        }
                    });

                if (!haveErrors)
                {
                    //copie des fichier si changement du path
                    // The data path in use is no change, even when it was stored empty (the default).
                    if (oldData.DataFolderPath != data.DataFolderPath && data.DataFolderPath != FileHelper.GetDataPath())
                    {
                        // Data goes into an EtiqPro subfolder of the chosen folder, and that
                        // subfolder becomes the stored path. Choosing folder F stores F\EtiqPro.
                        var dest = Path.Combine(data.DataFolderPath, "EtiqPro");
                        if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous recopier toutes les données dans le nouveau répertoire ?"))
                        {
                            if (!Directory.Exists(dest))
                            {
                                Directory.CreateDirectory(dest);
                            }

                            //cas ou on n'a pas sauvegarder automatiquement avec les valeurs par défaut lors du premier démarrage
                            if (string.IsNullOrEmpty(oldData.DataFolderPath))
                            {
                                // An empty old path means the default location was in use, so the
                                // copy is taken from there.
                                oldData.DataFolderPath = FileHelper.GetDataPath();
                            }
                            // Overwrite is true, so files with the same name already in the
                            // destination are replaced.
                            FileSystem.CopyDirectory(oldData.DataFolderPath, dest, true);
                        }
                        // Runs whether or not the copy was confirmed. If it was declined, the
                        // destination folder is created here, empty.
                        Directory.CreateDirectory(dest);
                        DataFolderPath = dest;
                    }

                    //enregistre les paramètres
                    parent.GetService().ConfigManager.SaveBaseConfiguration(data);
                    oldData = UITools.CopyObject(data);
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
            finally
            {
                parent.IsBusy = false;
            }
        }

        void OpenFolderData()
        {
            var path = UITools.Instance.OpenFolderBrowserDialog();
            if (!string.IsNullOrEmpty(path))
            {
                // A cancelled dialog returns an empty path and leaves the folder unchanged.
                DataFolderPath = path;
            }
        }

        #region behaviors
        /// <summary>
        /// occurs when the entity's validation errors change
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Occurs when one or more validation errors for the specified property is requested.
        /// </summary>
        /// <param name="propertyName">the name of the property to retrieve validation errors for.</param>
        /// <returns>Errors found, otherwise null if no errors exist for the specified propertyName.</returns>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // Returns null for a property that has never been validated.
            List<string> errorsForProperty;
            _errors.TryGetValue(propertyName, out errorsForProperty);
            return errorsForProperty;
        }

        /// <summary>
        /// gets a value that determines whether the entity has validation errors.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // True as soon as any property holds at least one message.
                return _errors.Any((o) => o.Value != null && o.Value.Count > 0);
            }
        }

        /// <summary>
        /// Raises the System.ComponentModel.INotifyDataErrorInfo.ErrorsChanged event.
        /// </summary>
        /// <param name="propertyName">name of the property</param>
        public void RaiseErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
                handler(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public void DataValidation()
        {
            // Errors are reset on each run so messages do not pile up between saves. Only the data
            // folder is validated.
            InitDataValidation();

            if (string.IsNullOrEmpty(DataFolderPath))
            {
                _errors["DataFolderPath"].Add("Obligatoire.");
            }
            else if (!Directory.Exists(DataFolderPath))
            {
                _errors["DataFolderPath"].Add("Le répertoire n'existe pas.");
            }

            RaiseErrorsChanged("DataFolderPath");
        }

        private void InitDataValidation()
        {
            _errors["DataFolderPath"] = new List<string>();
        }
        #endregion
    }
}
