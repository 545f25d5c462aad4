/*
 * Wraps one Parameter for editing in a list: it exposes the parameter's fields as change-notifying
 * properties and reports errors for each property through INotifyDataErrorInfo. Each instance
 * holds its owning ParametersListViewModel. Edits to Description and Value mark that list dirty,
 * Delete hands the item to the list's DeleteParameter, and DataValidation checks Name uniqueness
 * against the list's other items. Errors are stored in a dictionary keyed by property name.
 * DataValidation rebuilds it through InitDataValidation before adding messages and raising
 * ErrorsChanged, and GetErrors and HasErrors read it.
 */
using EtiqPro.Common.Dto;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using EtiqPro.Common.Business;
using GalaSoft.MvvmLight.Threading;
using EtiqPro.Common;

namespace EtiqPro.ViewModel
{
    public sealed class ParameterViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        #region Constructor
        public ParameterViewModel(ParametersListViewModel parent, Parameter data)
        {
            this.parent = parent;
            // Id is a fresh Guid for each instance and does not come from Data, so DataValidation
            // can exclude this item from its own duplicate-name check even when another item has
            // the same Name.
            this.Id = Guid.NewGuid();
            this.Data = data;
            this.Delete = new RelayCommand(this.DeleteData);
        }
        #endregion

        #region Properties
        private ParametersListViewModel parent;

        public Guid Id { get; set; }
        public Parameter Data { get; set; }

        public ParameterType DataType
        {
            get { return this.Data.DataType; }
            set
            {
                // Assigning the current type returns early, so the stored value survives.
                if (value == this.Data.DataType)
                {
                    return;
                }

                this.Data.DataType = value;
                RaisePropertyChanged("DataType");
                // The old value is cleared through the Value setter, which also marks the parent
                // dirty; otherwise the getter would cast it to the new type, for example a boxed
                // string read as Int32? throws InvalidCastException.
                this.Value = null;
            }
        }

        public string Description
        {
            get
            {
                return this.Data.Description;
            }

            set
            {
                this.Data.Description = value;
                RaisePropertyChanged("Description");
                this.parent.SetDirty(true);
            }
        }

        public string Name
        {
            get
            {
                return this.Data.Name;
            }

            set
            {
                this.Data.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public Object Value
        {
            get
            {
                // A missing value reads as an empty string for TypeString and as false for
                // TypeBool, giving bindings a usable default; date, integer and decimal stay null,
                // which DataValidation reports as required.
                if (this.Data.Value == null)
                {
                    switch (DataType)
                    {
                        case ParameterType.TypeString:
                            return String.Empty;
                        case ParameterType.TypeDate:
                            return null;
                        case ParameterType.TypeInteger:
                            return null;
                        case ParameterType.TypeDecimal:
                            return null;
                        case ParameterType.TypeBool:
                            return false;
                    }
                }

                // The stored object is cast to the type chosen by DataType, so a value of another
                // type, such as a boxed int under TypeDate, throws InvalidCastException; any other
                // enum value returns the raw object.
                switch (DataType)
                {
                    case ParameterType.TypeString:
                        return (System.String)this.Data.Value;
                    case ParameterType.TypeDate:
                        return (System.DateTime?)this.Data.Value;
                    case ParameterType.TypeInteger:
                        return (System.Int32?)this.Data.Value;
                    case ParameterType.TypeDecimal:
                        return (System.Decimal?)this.Data.Value;
                    case ParameterType.TypeBool:
                        return (System.Boolean?)this.Data.Value;
                    default:
                        return this.Data.Value;
                }
            }

            set
            {
                // The value is stored without conversion or checking; the DataType setter and
                // DataValidation also come through here, with null and with 1 January 1900.
                this.Data.Value = value;
                RaisePropertyChanged("Value");
                this.parent.SetDirty(true);
            }
        }
        #endregion  
        
        #region Commands
        public RelayCommand Delete { get; set; } 
        #endregion

        #region Methods
        private void DeleteData()
        {
            try
            {
                // DeleteParameter asks for confirmation before removing this item from the
                // parent's list.
                parent.DeleteParameter(this);
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        } 
        #endregion

        #region INotifyDataErrorInfo

        /// <summary>
        /// Stays empty until DataValidation first runs, so until then GetErrors returns null for
        /// every name and HasErrors is false.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private Object _lock = new Object();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errorsForName;
            // A name that is not a key leaves errorsForName null, and null is returned; a null
            // propertyName makes Dictionary.TryGetValue throw ArgumentNullException.
            _errors.TryGetValue(propertyName, out errorsForName);
            return errorsForName;
        }

        public Boolean HasErrors
        {
            get
            {
                // The lists are replaced on each DataValidation call, so this reflects only the
                // latest validation.
                return _errors.Any(o => o.Value != null && o.Value.Count > 0);
            }
        }

        public void RaiseErrorsChanged(string propertyName)
        {
            if (this.ErrorsChanged != null)
            {
                this.ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region DataValidation
        public void DataValidation()
        {
            // This must run first: it clears the previous run's messages and creates the lists
            // that the _errors["..."] indexers below need, which would otherwise throw
            // KeyNotFoundException.
            InitDataValidation();

            if (string.IsNullOrEmpty(this.Name))
            {
                _errors["Name"].Add("Obligatoire.");
            }

            if (this.parent != null)
            {
                // The comparison is an exact, case-sensitive string match against every other
                // item. For example, if two list items are both named "Tva", each one gets this
                // error, and so does a draft named "Tva" whose parent is this list.
                if (this.parent.ListParameters.Where(o => o.Name == this.Name && o.Id != this.Id).FirstOrDefault() != null)
                {
                    _errors["Name"].Add("Ce nom est déjà utilisé.");
                }
            }
        
            RaiseErrorsChanged("Name");


            if (string.IsNullOrEmpty(this.Description))
            {
                _errors["Description"].Add("Obligatoire.");
            }
            RaiseErrorsChanged("Description");

            //String
            if (this.DataType == ParameterType.TypeString)
            {
                if (string.IsNullOrEmpty((System.String)this.Value))
                {
                    _errors["Value"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("Value");
            }
            //Integer
            else if (this.DataType == ParameterType.TypeInteger)
            {
                if (this.Value == null)
                {
                    _errors["Value"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("Value");
            }
            //Decimal
            else if (this.DataType == ParameterType.TypeDecimal)
            {
                if (this.Value == null)
                {
                    _errors["Value"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("Value");
            }
            //Date
            else if (this.DataType == ParameterType.TypeDate)
            {
                if (this.Value == null)
                {
                    _errors["Value"].Add("Obligatoire.");
                }
                else if ((System.DateTime?)this.Value < new DateTime(1900, 1, 1))
                {
                    // A date before 1900 is not reported; it is replaced, so 1850-06-01 becomes
                    // 1900-01-01, and through the setter this raises Value and marks the parent
                    // dirty.
                    this.Value = new DateTime(1900, 1, 1);
                }
                RaiseErrorsChanged("Value");
            }
            //Bool
            else if (this.DataType == ParameterType.TypeBool)
            {
                if (this.Value == null)
                {
                    _errors["Value"].Add("Obligatoire.");
                }
                RaiseErrorsChanged("Value");
            }


        }

        private void InitDataValidation()
        {
            // A DataType list is created, but no rule adds messages to it.
            _errors["DataType"] = new List<string>();
            _errors["Description"] = new List<string>();
            _errors["Name"] = new List<string>();
            _errors["Value"] = new List<string>();
            // Only Value is raised here; DataValidation raises Name and Description itself after
            // filling them.
            RaiseErrorsChanged("Value");
        }
        #endregion
    }
}
