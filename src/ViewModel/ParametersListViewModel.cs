/*
 * Manages the editable list of parameters that are read from and written to the ConfigManager of
 * the parent's service, together with a blank draft ParameterViewModel for the add form and the
 * selectable types. Load rebuilds ListParameters on the UI thread. AddParameter validates the
 * draft and appends it. Save validates every item and, only if none has errors, writes all Data
 * objects and reloads. Cancel reinitializes and reloads, dropping unsaved changes. Items call back
 * into SetDirty and DeleteParameter, and the dirty flag is cleared after a load.
 */
using EtiqPro.Common;
using EtiqPro.Common.Dto;
using EtiqPro.Common.Interface;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using System.Windows;
using System.Threading.Tasks;
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using EtiqPro.Common.Business;

namespace EtiqPro.ViewModel
{
    public sealed class ParametersListViewModel : ViewModelBase, IDirty
    {
        #region Constructor
        public ParametersListViewModel(ParametersViewModel parent)
        {
            this.parent = parent;

            this.Load = new RelayCommand(this.LoadData);
            // SaveData runs on a thread-pool thread, so validation and the ConfigManager calls are
            // kept off the UI thread; SaveData catches its own exceptions.
            this.Save = new RelayCommand(async () => await Task.Run(()=> this.SaveData()));
            this.Cancel = new RelayCommand(this.CancelData);
            this.AddParameter = new RelayCommand(this.AddParameterData);

            // This creates the type list and the draft before any binding reads them;
            // ListParameters stays null until LoadData runs.
            InitData();
        } 
        #endregion

        #region Properties

        private ParametersViewModel parent;
        public ObservableCollection<ParameterViewModel> ListParameters { get; set; }
        public List<ParameterType> ListParameterType { get; set; }
        public ParameterViewModel Parameter { get; set; }
        #endregion

        #region Commands
        public RelayCommand Load { get; set; }
        public RelayCommand Cancel { get; set; } 
        public RelayCommand Save { get; set; }
        public RelayCommand AddParameter { get; set; }
        #endregion

        #region Methods
        private void CancelData()
        {
            this.InitData();
            // LoadData replaces every item with fresh objects from ConfigManager, so unsaved
            // edits, additions and deletions are lost.
            this.LoadData();
        }
        private void LoadData()
        {
            try
            {
                var parameters = parent.GetService().ConfigManager.GetParameters();

                // Only building the collection is marshalled; CheckBeginInvokeOnUI runs at once on
                // the UI thread but otherwise queues the work, so when called from SaveData,
                // SetDirty(false) runs before the list is refilled.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ListParameters = new ObservableCollection<ParameterViewModel>();
                    RaisePropertyChanged("ListParameters");

                    // Items are added one by one after the new collection is announced, so bound
                    // views receive a CollectionChanged for each item.
                    parameters.ForEach(o => ListParameters.Add(new ParameterViewModel(this, o)));
                }
                );
                //Etat propre  
                SetDirty(false);
            }
            catch (System.Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        public async Task SaveData()
        {
            try
            {
                parent.IsBusy = true;
                var erreur = false;

                // Every item is validated rather than stopping at the first failure, so each row
                // shows its own errors; a single failure blocks the whole save.
                foreach (var parameter in this.ListParameters)
                {
                    parameter.DataValidation();
                    if (parameter.HasErrors)
                    {
                        erreur = true;
                    }
                }

                if (erreur == false)
                {
                    await Task.Factory.StartNew(() =>
                    {
                        var parameters = new List<Parameter>();
                        // The underlying Data objects are collected in list order, so what is
                        // saved is exactly what was edited through the item properties.
                        this.ListParameters.ToList().ForEach(o => parameters.Add(o.Data));
                        parent.GetService().ConfigManager.SaveParameters(parameters);
                        InitData();
                        // The reload creates new item view models with new Ids, replacing the ones
                        // that were validated.
                        LoadData();
                    }
                    );
                }
            }
            catch (Exception exception)
            {
                UITools.Instance.ShowMessageErrorAsync(exception);
            }
            finally
            {
                // This runs after the awaited save task finishes, or after an exception, so the
                // busy state is always cleared.
                parent.IsBusy = false;
            }
        }

        private void AddParameterData()
        {
            try
            {
                var erreur = false;
                // The draft's parent is this list and its Id matches no item, so its Name is
                // checked for uniqueness against every item already in ListParameters.
                this.Parameter.DataValidation();
                if (this.Parameter.HasErrors)
                {
                    erreur = true;
                }

                if (erreur == false)
                {
                    // The draft instance itself joins the list, and InitData then replaces
                    // Parameter with a new blank draft, so the form no longer edits the added
                    // item.
                    this.ListParameters.Add(Parameter);
                    InitData();
                    SetDirty(true);
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }
        private void InitData()
        {
            //Initialisation des collections
            ListParameterType = new List<ParameterType>();
            // This order is the order in which the types are offered for selection.
            ListParameterType.Add(ParameterType.TypeBool);
            ListParameterType.Add(ParameterType.TypeString);
            ListParameterType.Add(ParameterType.TypeDate);
            ListParameterType.Add(ParameterType.TypeInteger);
            ListParameterType.Add(ParameterType.TypeDecimal);
            RaisePropertyChanged("ListParameterType");
          
            // The new draft starts as a string parameter built from three empty strings.
            var parameter = new Parameter(String.Empty, String.Empty, String.Empty, ParameterType.TypeString);
            Parameter = new ParameterViewModel(this, parameter);
            RaisePropertyChanged("Parameter");
        }

        public async void DeleteParameter(ParameterViewModel data)
        {
            try
            {
                // The item is removed only when the confirmation result is true; false or null
                // leaves the list unchanged.
                var value = await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous supprimer ce paramètre ?");

                //Suppression
                if (value == true)
                {
                    this.ListParameters.Remove(data);
                    SetDirty(true);
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }
        #endregion

        #region IDirty
        /// <summary>
        /// No change notification is raised for this flag; callers read it through IsDirty.
        /// </summary>
        private bool _isDirty;

        public bool IsDirty()
        {
            return _isDirty;
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }
        #endregion
    }
}
