using EtiqPro.BL;
using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;

namespace EtiqPro.ViewModel
{
    /// <summary>
    /// Tab menu Config des parametres principaux et des config printer pour chaque label
    /// </summary>
    public sealed class ParametersViewModel : ViewModelBase, ITabViewModel
    {
        #region fields
        public IBLService _service;
        bool _isBusy;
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
                return "Options";
            }
        }

        /// <summary>
        /// sub view qui recupere les parametres base
        /// </summary>
        public ParametersBaseViewModel BaseParamVm { get; set; }

        /// <summary>
        /// sub view qui recupere le liste des label - printer
        /// </summary>
        public ParametersListViewModel ParamsVm { get; set; }

        public RelayCommand CloseTab
        {
            get;
            set;
        }

        public RelayCommand Load { get; set; }

        public RelayCommand Save { get; set; }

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
                if (value != _isBusy)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }
        #endregion

        #region ctor
        /// <summary>
        /// initialisation du model
        /// </summary>
        public ParametersViewModel()
        {
            _service = new BL.Service.FakeBLService();
            BaseParamVm = new ParametersBaseViewModel(this);
            ParamsVm = new ParametersListViewModel(this);
            // The parameterless constructor loads both sub views at once, on the calling thread.
            BaseParamVm.Load.Execute(null);
            ParamsVm.Load.Execute(null);
        }

        /// <summary>
        /// initialisation du model
        /// </summary>
        public ParametersViewModel(IBLService service)
        {
            //initialisation
            _service = service;
            // The Id identifies this tab in ViewCloseMessage.
            Id = "2-3";

            //init command
            BaseParamVm = new ParametersBaseViewModel(this);
            ParamsVm = new ParametersListViewModel(this);
            CloseTab = new RelayCommand(CloseTabEvent);
            Load = new RelayCommand(LoadData);

            //chargement des données
            LoadData();
        }
        #endregion

        /// <summary>
        /// Fermeture de la fenetre courante
        /// </summary>
        async void CloseTabEvent()
        {
            // Only ParamsVm is checked for unsaved changes. Changes in BaseParamVm are not asked
            // about on close.
            if (ParamsVm.IsDirty())
            {
                if (await UITools.Instance.ShowMessageConfirmationAsync("Voulez-vous enregistrer les modifications ?"))
                {
                    await ParamsVm.SaveData();
                    // If the list is still dirty after saving, the save did not go through, so the
                    // tab stays open. If the user declines to save, the tab closes and the changes
                    // are lost.
                    if (ParamsVm.IsDirty())
                    { 
                        return;
                    }
                }
            }
            Messenger.Default.Send(new ViewCloseMessage(Id));
        }

        /// <summary>
        /// Chargement des donnees a aceder dans les user control
        /// </summary>
        async void LoadData()
        {
            try
            {
                IsBusy = true;
                // Both sub loads run on a worker thread. ParametersBaseViewModel.LoadData catches
                // its own errors, so those never reach this catch.
                await Task.Factory.StartNew(() =>
                {
                    BaseParamVm.Load.Execute(null);
                    ParamsVm.Load.Execute(null);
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
        /// Sub view models reach the service through this.
        /// </summary>
        public EtiqPro.BL.Interface.IBLService GetService()
        {
            return _service;
        }
    }
}
