/*
 * Wraps one DsConfig record for editing: each bound property reads and writes straight through to
 * Data and raises a change notification, and two setters also clear fields that the new choice
 * makes irrelevant. The constructor keeps a snapshot of the record as loaded. CancelEdit restores
 * Data from that snapshot, and the parent list reads it through GetOldData to detect a renamed
 * title on save. Commands pass deletion and selection to the owning DataSourcesViewModel and fill
 * file or folder paths from dialogs. DataValidation rebuilds the per-property error lists exposed
 * through INotifyDataErrorInfo, checks only the fields the current DsType uses and, once those
 * pass, tests a live connection through the parent's service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using EtiqPro.Common.Dto;
using GalaSoft.MvvmLight;
using EtiqPro.Common.Business;
using GalaSoft.MvvmLight.Messaging;
using System.Text.RegularExpressions;
using System.IO;

namespace EtiqPro.ViewModel
{
    /// <summary>
    /// ViewModel for the edition of a single datasource.
    /// </summary>
    public sealed class DataSourceViewModel : ViewModelBase, System.ComponentModel.INotifyDataErrorInfo
    {

        #region Variables
        /// <summary>
        /// Owning list view model; it supplies the sibling entries for the duplicate-title check,
        /// the service for connection tests, and the delete and select operations the commands
        /// forward to.
        /// </summary>
        private DataSourcesViewModel parent;
        /// <summary>
        /// Snapshot taken in the constructor and not reassigned anywhere in this class; CancelEdit
        /// and GetOldData both read it.
        /// </summary>
        private DsConfig oldData;

        /// <summary>
        /// The record being edited; every wrapper property reads and writes through it, so
        /// replacing it, as CancelEdit does, changes what all of them return.
        /// </summary>
        public DsConfig Data { get; set; }

        /// <summary>
        /// Generated per wrapper instead of taken from the record; it identifies this row in the
        /// duplicate-title check and in deletion, so two wrappers around equal records still count
        /// as distinct.
        /// </summary>
        public Guid Id { get; set; }

        public AuthenticationType AuthenticationType 
        {
            get 
            {
                return Data.AuthenticationType;
            } 
            set 
            {
                // The equality check means reassigning the same value neither raises a
                // notification nor clears credentials. Switching to Windows empties the user name
                // and password, since DataValidation requires them only under SqlServer
                // authentication.
                if (value != Data.AuthenticationType)
                {
                    Data.AuthenticationType = value;
                    RaisePropertyChanged("AuthenticationType");

                    if (Data.AuthenticationType == AuthenticationType.Windows)
                    {
                        UserName = String.Empty;
                        Password = String.Empty;
                    }
                }
            } 
        }

        /// <summary>
        /// Maps the tab character to the display word "Tabulation" and back, so a selector can show
        /// and choose it; any other value passes through unchanged, e.g. ";" stays ";".
        /// </summary>
        public String ColumnDelimeter
        {
            get
            {
                if(Data.ColumnDelimeter == "\t")
                    return "Tabulation";
                else
                    return Data.ColumnDelimeter;
            }
            set
            {
                if (value == "Tabulation")
                    Data.ColumnDelimeter = "\t";
                else
                    Data.ColumnDelimeter = value;

                RaisePropertyChanged("ColumnDelimeter");
            }
        }

        public Boolean ColumntHeader
        {
            get
            {
                return Data.ColumntHeader;
            }
            set
            {
                Data.ColumntHeader = value;
                RaisePropertyChanged("ColumntHeader");
            }
        }

        public String DbName 
        {
            get 
            {
                return Data.DbName;
            } 
            set 
            {
                Data.DbName = value;
                RaisePropertyChanged("DbName");
            } 
        }

        public String DbServerName 
        { 
            get 
            {
                return Data.DbServerName;
            } 
            set 
            {
                Data.DbServerName = value;
                RaisePropertyChanged("DbServerName");
            }
        }

        public Boolean IsDefault
        {
            get
            {
                return Data.IsDefault;
            }
            set
            {
                Data.IsDefault = value;
                RaisePropertyChanged("IsDefault");
            }
        }

        public DataSourceType DsType 
        {
            get 
            {
                return Data.DsType;
            } 
            set 
            {
                Data.DsType = value;
                RaisePropertyChanged("DsType");
            } 
        }

        public String File1
        {
            get
            {
                return Data.File1;
            }
            set
            {
                Data.File1 = value;
                RaisePropertyChanged("File1");
            }
        }

        public String File2
        {
            get
            {
                return Data.File2;
            }
            set
            {
                Data.File2 = value;
                RaisePropertyChanged("File2");
            }
        }

        public String FolderPath
        {
            get
            {
                return Data.FolderPath;
            }
            set
            {
                Data.FolderPath = value;
                RaisePropertyChanged("FolderPath");
            }
        }

        public String Password
        {
            get
            {
                return Data.Password;
            }
            set
            {
                Data.Password = value;
                RaisePropertyChanged("Password");
            }
        }

        public String UserName
        {
            get
            {
                return Data.UserName;
            }
            set
            {
                Data.UserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public String Title
        {
            get
            {
                return Data.Title;
            }
            set
            {
                Data.Title = value;
                RaisePropertyChanged("Title");
            }
        }

        public SageFileType SageType
        {
            get 
            {
                return Data.SageType;
            } 
            set 
            {
                // Choosing the Gestion Commerciale driver empties File2: DataValidation requires
                // File2 only for the other Sage types, and OpenFile2Data picks its dialog argument
                // from this same value.
                if (value != Data.SageType)
                {
                    Data.SageType = value;
                    RaisePropertyChanged("SageType");

                    if (Data.SageType == SageFileType.SageGestionCommerciale100DriverName)
                    {
                        File2 = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Two-line summary chosen by DsType; e.g. a SqlServer entry with server "SRV" and base
        /// "DB" yields "Serveur : SRV ", a newline, then "Base de données : DB". Other types give
        /// an empty string. Change notification for this property is raised only by CancelEdit.
        /// </summary>
        public String Description 
        {
            get 
            {
                if (DsType == DataSourceType.SqlServer)
                {
                    return String.Format("Serveur : {0} {1}Base de données : {2}"
                        , DbServerName, System.Environment.NewLine , DbName);
                }
                else if(DsType == DataSourceType.OdbcSage)
                {
                    return String.Format("Fichier 1 : {0} {1}Fichier 2 : {2}", File1, System.Environment.NewLine, File2);
                }
                else if (DsType == DataSourceType.Csv)
                {
                    // Reads the ColumnDelimeter property, so a tab delimiter appears as
                    // "Tabulation".
                    return String.Format("Dossier CSV : {0} {1}Délimiteur des champs : {2}", FolderPath, System.Environment.NewLine, ColumnDelimeter);
                }
                else if (DsType == DataSourceType.Odbc)
                {
                    return String.Format("Nom : {0} {1}Utilisateur : {2}", DbName, System.Environment.NewLine, UserName);
                }
                else
                    return String.Empty;
            } 
        }

        private object _lock = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Data is the caller's instance and is edited in place; the snapshot is taken before any
        /// edit, so it reflects the record as it was passed in.
        /// </summary>
        public DataSourceViewModel(DsConfig data, DataSourcesViewModel parent)
        {
            Id = Guid.NewGuid();
            this.parent = parent;

            Data = data;

            oldData = UITools.CopyObject<DsConfig>(data);

            Delete = new GalaSoft.MvvmLight.Command.RelayCommand(DeleteData);
            Edit = new GalaSoft.MvvmLight.Command.RelayCommand(EditData);
            OpenFile1 = new GalaSoft.MvvmLight.Command.RelayCommand(OpenFile1Data);
            OpenFile2 = new GalaSoft.MvvmLight.Command.RelayCommand(OpenFile2Data);
            OpenFolder = new GalaSoft.MvvmLight.Command.RelayCommand(OpenFolderData);
        }

        #endregion

        /// <summary>
        /// Returns the snapshot itself; SaveData compares its Title with the current one to decide
        /// whether the old record must be deleted before saving.
        /// </summary>
        public DsConfig GetOldData()
        {
            return oldData;
        }

        public GalaSoft.MvvmLight.Command.RelayCommand Delete { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand Edit { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand OpenFile1 { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand OpenFile2 { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand OpenFolder { get; set; }

        /// <summary>
        /// The parent asks for confirmation, removes this row and refreshes; any exception reaching
        /// this point is shown as an error message.
        /// </summary>
        private void DeleteData()
        {
            try
            {
                parent.DeleteDataSource(this);
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        /// <summary>
        /// Going through the parent's setter first calls CancelEdit on the previously selected
        /// entry, discarding its unsaved edits, then starts loading this entry's data-list
        /// mappings.
        /// </summary>
        private void EditData()
        {
            try
            {
                parent.SelectedDataSource = this;
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void OpenFile1Data()
        {
            File1 = UITools.Instance.OpenFileDialog("mae");
        }

        /// <summary>
        /// The dialog argument depends on the Sage type: "gcm" for Gestion Commerciale, "imo" for
        /// every other type.
        /// </summary>
        private void OpenFile2Data()
        {
            if (SageType == SageFileType.SageGestionCommerciale100DriverName)
                File2 = UITools.Instance.OpenFileDialog("gcm");
            else
                File2 = UITools.Instance.OpenFileDialog("imo");
        }
        
        private void OpenFolderData()
        {
            FolderPath = UITools.Instance.OpenFolderBrowserDialog();
        }

        /// <summary>
        /// Restores Data from the snapshot, then raises change notifications only for Title, DsType
        /// and Description.
        /// </summary>
        public void CancelEdit()
        {
            Data = UITools.CopyObject<DsConfig>(oldData);

            RaisePropertyChanged("Title");
            RaisePropertyChanged("DsType");
            RaisePropertyChanged("Description");
        }

        #region INotifyDataErrorInfo[System]

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Maps a property name to its messages. It is empty until the first DataValidation, which
        /// recreates all nine keys; a property whose list is empty counts as valid.
        /// </summary>
        Dictionary<String, List<String>> _errors = new Dictionary<string, List<string>>();

        /// <summary>
        /// Returns null for a name with no entry, such as any name before the first validation;
        /// otherwise returns the stored list.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }
        /// <summary>
        /// True as soon as any property has at least one message, whatever the current DsType.
        /// </summary>
        public bool HasErrors
        {
            get { return (_errors.Any(o => o.Value != null && o.Value.Count > 0)); }
        }
        public void RaiseErrorsChanged(String propertyName)
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null invocation.
            EventHandler<DataErrorsChangedEventArgs> handler = ErrorsChanged;
            if (handler != null)
            {
                DataErrorsChangedEventArgs e = new DataErrorsChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Starts from empty lists, checks Title for every type and then only the fields the
        /// current DsType uses. ErrorsChanged is raised for each property after its checks, so
        /// bound controls also refresh when a list became empty. The connection test runs only when
        /// no property has a message, and a failure is reported on one field: DbServerName for
        /// SqlServer, File1 for OdbcSage, DbName for Odbc. Csv has no connection test but requires
        /// the folder to exist.
        /// </summary>
        public void DataValidation()
        {
            #region Init
            InitDataValidation();

            #endregion

            if (String.IsNullOrEmpty(Title))
            {
                _errors["Title"].Add("Obligatoire.");
            }
            // Excludes this row by Id, not by reference. String == is ordinal, so "Test" and
            // "TEST" do not collide, but an empty title matching another empty title adds this
            // message next to "Obligatoire.".
            if (parent != null && parent.ListDataSource.Where(o => o.Title == Title && o.Id != this.Id).FirstOrDefault() != null)
            {
                _errors["Title"].Add("Ce libellé est déjà utilisé.");
            }

            RaiseErrorsChanged("Title");

            if (DsType == DataSourceType.SqlServer)
            {

                if (String.IsNullOrEmpty(DbServerName))
                {
                    _errors["DbServerName"].Add("Obligatoire.");
                }
                else if (!Regex.Match(DbServerName, @"^[A-Za-z0-9\-_.\\]*$", RegexOptions.IgnoreCase).Success)
                {
                    _errors["DbServerName"].Add("Caractères interdits");
                }

                RaiseErrorsChanged("DbServerName");

                if (String.IsNullOrEmpty(DbName))
                {
                    _errors["DbName"].Add("Obligatoire");
                }
                else if (!Regex.Match(DbName, @"^[A-Za-z0-9\-_.\\]*$", RegexOptions.IgnoreCase).Success)
                {
                    _errors["DbName"].Add("Caractères interdits");
                }

                RaiseErrorsChanged("DbName");

                // Credentials are required only under SqlServer authentication; under Windows the
                // AuthenticationType setter has already emptied them.
                if (AuthenticationType == AuthenticationType.SqlServer && String.IsNullOrEmpty(UserName))
                {
                    _errors["UserName"].Add("Obligatoire.");
                }

                RaiseErrorsChanged("UserName");

                if (AuthenticationType == AuthenticationType.SqlServer && String.IsNullOrEmpty(Password))
                {
                    _errors["Password"].Add("Obligatoire.");
                }

                RaiseErrorsChanged("Password");
                

                #region Check dataBase connection

                // Every list was recreated at the start of this call, so only messages from this
                // run can prevent the connection test.
                if (!HasErrors)
                {
                    // The service is initialised with this record and the same record is then
                    // passed to the test.
                    parent.GetService().Init(this.Data);

                    if (!parent.GetService().DataManager.TestDataSourceConnection(this.Data))
                    {
                        _errors["DbServerName"].Add("Impossible de se connecter à la base de données.");
                        RaiseErrorsChanged("DbServerName");
                    }
                }
                #endregion
            }
            else if (DsType == DataSourceType.OdbcSage)
            {
                // The Sage branch requires UserName regardless of AuthenticationType, and never
                // requires Password.
                if (String.IsNullOrEmpty(UserName))
                {
                    _errors["UserName"].Add("Obligatoire.");
                }

                RaiseErrorsChanged("UserName");

                if (String.IsNullOrEmpty(File1))
                {
                    _errors["File1"].Add("Obligatoire.");
                }

                RaiseErrorsChanged("File1");

                // File2 is optional only for Gestion Commerciale, matching the SageType setter,
                // which empties it for that type.
                if (SageType != SageFileType.SageGestionCommerciale100DriverName && String.IsNullOrEmpty(File2))
                {
                    _errors["File2"].Add("Obligatoire.");
                }

                RaiseErrorsChanged("File2");

                #region Check odbc connection

                if (!HasErrors)
                {
                    parent.GetService().Init(this.Data);

                    if (!parent.GetService().DataManager.TestDataSourceConnection(this.Data))
                    {
                        _errors["File1"].Add("Impossible de se connecter à la base de données.");
                        RaiseErrorsChanged("File1");
                    }
                }
                #endregion

            }
            else if (DsType == DataSourceType.Csv)
            {
                if (String.IsNullOrEmpty(FolderPath))
                {
                    _errors["FolderPath"].Add("Obligatoire.");
                }
                else if(!Directory.Exists(FolderPath))
                {
                    _errors["FolderPath"].Add("Le répertoire n'existe pas.");
                }

                RaiseErrorsChanged("FolderPath");

                // A tab delimiter reads as "Tabulation" here, so it never counts as empty.
                if (String.IsNullOrEmpty(ColumnDelimeter))
                {
                    _errors["ColumnDelimeter"].Add("Obligatoire.");
                }

                RaiseErrorsChanged("ColumnDelimeter");
            }
            else if (DsType == DataSourceType.Odbc)
            {
                // Odbc checks only DbName; UserName appears in Description but is not validated
                // for this type.
                if (String.IsNullOrEmpty(DbName))
                {
                    _errors["DbName"].Add("Obligatoire");
                }

                RaiseErrorsChanged("DbName");

                #region Check OdbcString connection

                if (!HasErrors)
                {
                    parent.GetService().Init(this.Data);

                    if (!parent.GetService().DataManager.TestDataSourceConnection(this.Data))
                    {
                        _errors["DbName"].Add("Impossible de se connecter à la base de données.");
                        RaiseErrorsChanged("DbName");
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Assigns new lists rather than clearing the old ones, so any list GetErrors returned
        /// earlier keeps its old messages. Every key DataValidation writes to is created here,
        /// which keeps its indexer lookups from throwing KeyNotFoundException.
        /// </summary>
        private void InitDataValidation()
        {
            _errors["Title"] = new List<String>();

            _errors["DbServerName"] = new List<String>();
            _errors["DbName"] = new List<String>();
            _errors["UserName"] = new List<String>();
            _errors["Password"] = new List<String>();

            _errors["File1"] = new List<String>();
            _errors["File2"] = new List<String>();

            _errors["FolderPath"] = new List<String>();
            _errors["ColumnDelimeter"] = new List<String>();
        }
    }
}
