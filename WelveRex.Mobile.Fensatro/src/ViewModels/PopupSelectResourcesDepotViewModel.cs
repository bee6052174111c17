/*
 * Supports a popup that first lists the resource keys of one depot and then fetches the full
 * resource for a chosen key, both through the resources data service. Both queries pass the
 * Dossier code and CodeDepot, so CodeDepot must be set before either call. LoadListResourcesDepot
 * sets LoadingResourcesDepot for the duration of the query and replaces ListResourcesDepot on
 * success. LoadRessource fills Ressource from a key's Code. A failed query leaves the previous
 * value in place and records the exception in LastException.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    internal class PopupSelectResourcesDepotViewModel : BaseViewModel
    {
        #region Membres

        private readonly IResourcesDataService serviceRessources;
        /// <summary>
        /// Null until the first successful list load; no empty collection is created up front.
        /// </summary>
        private ObservableCollection<KeyDto> listResourcesDepot;
        private RessourceDto ressource;
        private bool _Loading;
        private string codeDepot;

        #endregion

        
        #region Proprietes

        public ObservableCollection<KeyDto> ListResourcesDepot
        {
            get => listResourcesDepot;
            set
            {
                if (Equals(listResourcesDepot, value))
                {
                    return;
                }
                listResourcesDepot = value;
                
                OnPropertyChanged(nameof(ListResourcesDepot));
            }
        }

        public RessourceDto Ressource
        {
            get => ressource;
            set
            {
                if (Equals(ressource, value))
                {
                    return;
                }
                ressource = value;

                OnPropertyChanged(nameof(Ressource));
            }
        }

        /// <summary>
        /// Busy flag for the view, set by LoadListResourcesDepot; only real changes raise
        /// PropertyChanged.
        /// </summary>
        public bool LoadingResourcesDepot
        {
            get => _Loading;
            set
            {
                if (_Loading == value)
                {
                    return;
                }
                _Loading = value;
                OnPropertyChanged(nameof(LoadingResourcesDepot));
            }
        }

        public ICommand LoadResourcesDepotCommand
        {
            get
            {
                // A new Command is created on each read of this property; a null parameter
                // defaults to LoadFromServer.
                return new Command<LoadType?>(async loadType => await LoadListResourcesDepot(loadType ?? LoadType.LoadFromServer));
            }
        }

        public string CodeDepot
        {
            get => codeDepot;
            set
            {
                if (string.Equals(codeDepot, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                codeDepot = value;
                OnPropertyChanged(nameof(CodeDepot));
            }
        }

        #endregion

        #region Constructeur

        public PopupSelectResourcesDepotViewModel(IResourcesDataService newDataService)
        {
            serviceRessources = newDataService;
        }
        
        #endregion

        #region Methodes
        public async Task LoadListResourcesDepot(LoadType loadType)
        {
            // Raised before the query and lowered after it, so the flag covers the whole await.
            LoadingResourcesDepot = true;
            
            // The load type only reaches this list query; LoadRessource passes none.
            QueryAnswer<ObservableCollection<KeyDto>> answer = await serviceRessources.GetKeysRessourceDepotAsync(new KeyRessourceDepotParameters(GlobaleContext.Dossier.Code, CodeDepot), loadType);
            if (answer.Status == (ResponseStatus.Ok))
            {
                ListResourcesDepot = answer.Value;
            }
            else
            {
                // The old list stays bound; only the exception is kept.
                LastException = answer.Exception;
            }
            
            LoadingResourcesDepot = false;
        }
        
        public async Task LoadRessource(KeyDto key)
        {
            // key must not be null, because its Code is read to build the parameters.
            QueryAnswer<RessourceDto> answer = await serviceRessources.GetRessourceDepotAsync(new RessourceDepotParameters(GlobaleContext.Dossier.Code, CodeDepot, key.Code));
            if (answer.Status == (ResponseStatus.Ok))
            {
                Ressource = answer.Value;
            }
            else
            {
                // On failure Ressource keeps whatever it held before.
                LastException = answer.Exception;
            }
        }
        #endregion
    
    }
}
