/*
 * Wraps one PrintSettings object for editing. Every property reads and writes straight through to
 * Data, so edits change the wrapped object in place. The value from UITools.CopyObject taken at
 * construction is kept for GetOldData, which the list uses to find this profile by its original
 * title after a reload. Dpi and NetworkPort map a stored 0 to null, so an unset value shows as
 * empty and fails the required checks. DataValidation runs on demand, rebuilds the error lists for
 * each property and reports them through INotifyDataErrorInfo. Delete and Edit forward to the
 * owning list.
 */
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Neodynamic.SDK.Printing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EtiqPro.ViewModel
{
    public sealed class PrintParamViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        #region Champs
        /// <summary>
        /// The owning list, used for delete, edit and the duplicate-title check. DataValidation
        /// skips that check when it is null.
        /// </summary>
        private ListPrintParamViewModel parent;
        /// <summary>
        /// The value UITools.CopyObject returns for the data at construction. Later edits to Data
        /// do not pass through this field.
        /// </summary>
        private PrintSettings oldData;
        #endregion

        #region Proprietes
        public PrintSettings Data { get; set; }

        /// <summary>
        /// A new Guid on every construction that is not stored with the settings, so a reloaded
        /// profile gets a new Id.
        /// </summary>
        public Guid Id { get; set; }
        public int? Dpi
        {
            // A stored 0 reads as null. For example, Dpi 0 gives null, which DataValidation
            // reports as required.
            get { return Data.Dpi == 0 ? null : (int?)Data.Dpi; }
            set
            {
                // Null is stored as 0, matching the getter's mapping.
                Data.Dpi = value == null ? 00 : value.Value;
                RaisePropertyChanged("Dpi");
            }
        }
        public bool IsDefault
        {
            get { return Data.IsDefault; }
            set
            {
                Data.IsDefault = value;
                RaisePropertyChanged("IsDefault");
            }
        }

        public ProgrammingLanguage Language
        {
            get { return Data.Language; }
            set
            {
                // Round-trips the value through its name, so the stored value equals the one
                // assigned.
                Data.Language = (ProgrammingLanguage)Enum.Parse(typeof(ProgrammingLanguage), value.ToString());
                RaisePropertyChanged("Language");
            }
        }

        public PrintOrientation Orientation
        {
            get { return Data.Orientation; }
            set
            {
                Data.Orientation = (PrintOrientation)Enum.Parse(typeof(PrintOrientation), value.ToString());
                RaisePropertyChanged("Orientation");
            }
        }

        public CommunicationType PrinterType
        {
            get { return Data.PrinterType; }
            set
            {
                Data.PrinterType = (CommunicationType)Enum.Parse(typeof(CommunicationType), value.ToString());
                // Clears the fields of the other connection mode. Those setters also raise
                // Description, so the summary text refreshes.
                if (Data.PrinterType == CommunicationType.MsPrinterDriver)
                {
                    NetworkIPAddress = string.Empty;
                    // A null port is stored as 0.
                    NetworkPort = null;
                }
                else
                {
                    PrinterName = string.Empty;
                }
                RaisePropertyChanged("PrinterType");
            }
        }


        public string NetworkIPAddress
        {
            get { return Data.NetworkIPAddress; }
            set
            {
                Data.NetworkIPAddress = value;
                RaisePropertyChanged("NetworkIPAddress");
                RaisePropertyChanged("Description");
            }
        }

        public int? NetworkPort
        {
            get { return Data.NetworkPort == 0 ? null : (int?)Data.NetworkPort; }
            set
            {
                Data.NetworkPort = value == null ? 00 : value.Value;
                RaisePropertyChanged("NetworkPort");
                RaisePropertyChanged("Description");
            }
        }

        public string PrinterName
        {
            get { return Data.PrinterName; }
            set
            {
                Data.PrinterName = value;
                RaisePropertyChanged("PrinterName");
                RaisePropertyChanged("Description");
            }
        }

        public string Title
        {
            get { return Data.Title; }
            set
            {
                Data.Title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Only the driver and network types get text; any other type gives an empty string. A port of
        /// 0 shows as an empty value after "Port :".
        /// </summary>
        public string Description
        {
            get
            {
                if (PrinterType == CommunicationType.MsPrinterDriver)
                {
                    return string.Format("Nom d'imprimante : {0}", PrinterName);
                }
                else if (PrinterType == CommunicationType.Network)
                {
                    return string.Format("Adresse : {0} Port : {1}", NetworkIPAddress, NetworkPort);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        #region Constructeur
        public PrintParamViewModel(PrintSettings data, ListPrintParamViewModel parent)
        {
            Id = Guid.NewGuid();
            this.parent = parent;
            Data = data;
            // Taken after Data is set, so GetOldData reflects the settings as loaded.
            oldData = UITools.CopyObject(data);
            Delete = new RelayCommand(DeleteData);
            Edit = new RelayCommand(EditData);
        }

        public PrintSettings GetOldData()
        {
            return oldData;
        }

        public RelayCommand Delete { get; set; }
        public RelayCommand Edit { get; set; }

        void DeleteData()
        {
            try
            {
                parent.DeletePrinter(this);
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        void EditData()
        {
            try
            {
                // Selecting this instance lets a save write its edits in place instead of
                // appending a new profile.
                parent.SelectedPrintParam = this;
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }
        #endregion

        #region Validation

        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        readonly object _lock = new object();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Returns null for a property with no entry, including every property before the first
        /// validation.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }

        public bool HasErrors
        {
            // False before DataValidation has ever run, because the dictionary is empty until
            // then.
            get { return _errors.Any(o => o.Value != null && o.Value.Count > 0); }
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
                handler(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every list is reset first, so messages from an earlier run are dropped. Title can
        /// collect two messages, one for being empty and one for being a duplicate.
        /// </summary>
        public void DataValidation()
        {
            InitDataValidation();
            if (string.IsNullOrEmpty(Title))
            {
                _errors["Title"].Add("Obligatoire.");
            }

            // Excludes itself by Id. For example, a new profile titled "A" while the list already
            // holds "A" gets "Ce libellé est déjà utilisé."
            if (parent != null && parent.ListPrintParam.Where(o => o.Title == Title && o.Id != Id).FirstOrDefault() != null)
            {
                _errors["Title"].Add("Ce libellé est déjà utilisé.");
            }

            RaiseErrorsChanged("Title");

            if (Dpi == null)
            {
                _errors["Dpi"].Add("Obligatoire.");
            }
            RaiseErrorsChanged("Dpi");

            // The printer name is checked only for the driver type, and the address and port only
            // for the network type.
            if (PrinterType == CommunicationType.MsPrinterDriver)
            {
                if (string.IsNullOrEmpty(PrinterName))
                {
                    _errors["PrinterName"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("PrinterName");
            }

            if (PrinterType == CommunicationType.Network)
            {
                if (string.IsNullOrEmpty(NetworkIPAddress))
                {
                    _errors["NetworkIPAddress"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("NetworkIPAddress");
                if (NetworkPort == null)
                {
                    _errors["NetworkPort"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("NetworkPort");

            }
        }

        /// <summary>
        /// Must run before any Add, because the dictionary indexer throws for a missing key.
        /// </summary>
        private void InitDataValidation()
        {
            _errors["Title"] = new List<string>();
            _errors["Dpi"] = new List<string>();
            _errors["NetworkIPAddress"] = new List<string>();
            _errors["NetworkPort"] = new List<string>();
            _errors["PrinterName"] = new List<string>();
        }
        #endregion
    }
}
