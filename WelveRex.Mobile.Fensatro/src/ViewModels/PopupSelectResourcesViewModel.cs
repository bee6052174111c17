/*
 * Loads four resource lists for the current dossier through one IResourcesDataService and fetches
 * full detail for keys picked from the key-only lists. Every list load follows the same steps:
 * raise its own busy flag, await the service with the LoadType passed in (a bound command turns a
 * null parameter into a server load), store the returned collection on Ok or copy the answer's
 * exception to LastException otherwise, lower the flag, then record the source in CurrentTab. A
 * key picked from the base or library list is then passed to LoadRessourceBBase or
 * LoadRessourceBU, which fills Ressource. GlobaleContext.Dossier is read by every call, and the
 * site and budget loads also read GlobaleContext.WorkSite, so both must be set first.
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
    /// <summary>
    /// View model for the resource picker with four sources: base catalogue, site, library and
    /// budget, each with its own list and loading flag.
    /// </summary>
    internal class PopupSelectResourcesViewModel : BaseViewModel
    {
        #region Membres

        /// <summary>
        /// Set once by the constructor and shared by every list load and detail fetch, so all four
        /// sources go through the same service instance.
        /// </summary>
        private readonly IResourcesDataService serviceRessources;
        /// <summary>
        /// Unlike the supplier popup's list, none of the four list fields has an initializer, so
        /// each list stays null until its first successful load and a failed first load leaves it
        /// null.
        /// </summary>
        private ObservableCollection<KeyDto> listResourcesBase;
        /// <summary>
        /// Site and budget lists hold full resources, while base and library lists hold only keys
        /// whose detail is fetched on selection.
        /// </summary>
        private ObservableCollection<RessourceDto> listResourcesSite;
        private ObservableCollection<KeyDto> listResourcesLibrary;
        private ObservableCollection<RessourceDto> listResourcesBudget;
        private RessourceDto ressource;
        /// <summary>
        /// Each source has its own flag, so loads of different sources can overlap and each
        /// indicator follows only its own request; _LoadingBU backs LoadingResourcesLibSite, which
        /// only LoadListLibrary raises and lowers.
        /// </summary>
        private bool _LoadingBBase;
        private bool _LoadingChantier;
        private bool _LoadingBU;
        private bool _LoadingBudget;

        /// <summary>
        /// Starts null and is passed unchanged into the budget parameters, so a budget load before
        /// it is set sends a null location.
        /// </summary>
        private string emplacementBudget;
        /// <summary>
        /// Records which source was loaded last; each load method sets it after its request
        /// completes, even when the request failed.
        /// </summary>
        public TabSelected CurrentTab;

        #endregion

        
        #region Proprietes

        public ObservableCollection<KeyDto> ListResourcesBase
        {
            get => listResourcesBase;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // assigning the same instance is ignored, while each successful load assigns the
                // service's returned collection, which raises the notification unless it is the
                // very instance already held.
                if (Equals(listResourcesBase, value))
                {
                    return;
                }
                listResourcesBase = value;
                
                OnPropertyChanged(nameof(ListResourcesBase));
            }
        }

        public ObservableCollection<RessourceDto> ListResourcesSite
        {
            get => listResourcesSite;
            set
            {
                if (Equals(listResourcesSite, value))
                {
                    return;
                }
                listResourcesSite = value;
                
                OnPropertyChanged(nameof(ListResourcesSite));
            }
        }

        public ObservableCollection<KeyDto> ListResourcesLibrary
        {
            get => listResourcesLibrary;
            set
            {
                if (Equals(listResourcesLibrary, value))
                {
                    return;
                }
                listResourcesLibrary = value;
                
                OnPropertyChanged(nameof(ListResourcesLibrary));
            }
        }

        public ObservableCollection<RessourceDto> ListResourcesBudget
        {
            get => listResourcesBudget;
            set
            {
                if (Equals(listResourcesBudget, value))
                {
                    return;
                }
                listResourcesBudget = value;
                
                OnPropertyChanged(nameof(ListResourcesBudget));
            }
        }
        
        public RessourceDto Ressource
        {
            get => ressource;
            set
            {
                // Assigning the instance already held raises no notification, so the view sees a
                // change only when a different resource is stored.
                if (Equals(ressource, value))
                {
                    return;
                }
                ressource = value;

                OnPropertyChanged(nameof(Ressource));
            }
        }

        public bool LoadingResourcesBase
        {
            get => _LoadingBBase;
            set
            {
                if (_LoadingBBase == value)
                {
                    return;
                }
                _LoadingBBase = value;
                OnPropertyChanged(nameof(LoadingResourcesBase));
            }
        }
        public bool LoadingResourcesSite
        {
            get => _LoadingChantier;
            set
            {
                if (_LoadingChantier == value)
                {
                    return;
                }
                _LoadingChantier = value;
                OnPropertyChanged(nameof(LoadingResourcesSite));
            }
        }
        public bool LoadingResourcesLibSite
        {
            get => _LoadingBU;
            set
            {
                if (_LoadingBU == value)
                {
                    return;
                }
                _LoadingBU = value;
                OnPropertyChanged(nameof(LoadingResourcesLibSite));
            }
        }

        public bool LoadingResourcesLibBudget
        {
            get => _LoadingBudget;
            set
            {
                if (_LoadingBudget == value)
                {
                    return;
                }
                _LoadingBudget = value;
                OnPropertyChanged(nameof(LoadingResourcesLibBudget));
            }
        }

        /// <summary>
        /// Each command getter returns a new instance, and a null parameter means load from the
        /// server.
        /// </summary>
        public ICommand LoadResourcesBaseCommand
        {
            get
            {
                return new Command<LoadType?>(async loadType => await LoadListResourcesBase(loadType ?? LoadType.LoadFromServer));
            }
        }

        public ICommand LoadResourcesSiteCommand
        {
            get
            {
                    return new Command<LoadType?>(async loadType => await LoadListResourcesSite(loadType ?? LoadType.LoadFromServer));
            }
        }

        public ICommand LoadResourcesLibraryCommand
        {
            get
            {
                return new Command<LoadType?>(async loadType => await LoadListLibrary(loadType ?? LoadType.LoadFromServer));
            }
        }

        public ICommand LoadResourcesBudgetCommand
        {
            get
            {
                return new Command<LoadType?>(async loadType => await LoadListResourcesBudget(loadType ?? LoadType.LoadFromServer));
            }
        }

        public string EmplacementBudget
        {
            get => emplacementBudget;
            set
            {
                // The ordinal comparison is case-sensitive, so "a" after "A" counts as a change;
                // changing the value does not reload anything, and the budget list only picks it
                // up on the next LoadListResourcesBudget call.
                if (string.Equals(emplacementBudget, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                emplacementBudget = value;
                OnPropertyChanged(nameof(EmplacementBudget));
            }
        }
        
        #endregion

        #region Constructeur

        public PopupSelectResourcesViewModel(IResourcesDataService newDataService)
        {
            // The service is stored without a check, so a null service fails only at the first
            // load or fetch, not here.
            serviceRessources = newDataService;
        }
        
        #endregion

        #region Methodes
        public async Task LoadListResourcesBase(LoadType loadType)
        {
            LoadingResourcesBase = true;
            
            // The base catalogue depends only on the dossier, not on the current site.
            QueryAnswer<ObservableCollection<KeyDto>> answer = await serviceRessources.GetKeysRessourcesBBaseAsync(new KeyRessourceParameters(GlobaleContext.Dossier.Code), loadType);
            // Only Ok replaces the list; on any other status the previous list stays bound, so a
            // failed refresh keeps showing the older items.
            if (answer.Status == (ResponseStatus.Ok))
            {
                ListResourcesBase = answer.Value;
            }
            else
            {
                // LastException is never cleared by a later success, so after a good load it may
                // still hold an exception from an earlier failed call of any source.
                LastException = answer.Exception;
            }
            
            LoadingResourcesBase = false;
            // Set after the loading flag is cleared, so the tab reflects the most recent load that
            // finished rather than the one started first.
            CurrentTab = TabSelected.BBase;
        }

        public async Task LoadListResourcesSite(LoadType loadType)
        {
            LoadingResourcesSite = true;
            
            // Site resources are filtered by both dossier and current work site.
            QueryAnswer<ObservableCollection<RessourceDto>> answer = await serviceRessources.GetResourcesListChantierAsync(new RessourceChantierParameters(GlobaleContext.Dossier.Code, GlobaleContext.WorkSite.Code), loadType);
            if (answer.Status == (ResponseStatus.Ok))
            {
                // The site list is replaced as a whole by the returned collection rather than
                // merged, so items absent from the new answer disappear.
                ListResourcesSite = answer.Value;
            }
            else
            {
                LastException = answer.Exception;
            }
            
            LoadingResourcesSite = false;
            CurrentTab = TabSelected.Chantier;
        }

        public async Task LoadListLibrary(LoadType loadType)
        {
            // The library source drives LoadingResourcesLibSite, not a flag named after the
            // library, so bindings must use that name.
            LoadingResourcesLibSite = true;
            
            // The library uses the same dossier-only parameters as the base catalogue but a
            // different service call.
            QueryAnswer<ObservableCollection<KeyDto>> answer = await serviceRessources.GetKeysRessourcesBUAsync(new KeyRessourceParameters(GlobaleContext.Dossier.Code), loadType);
            if (answer.Status == (ResponseStatus.Ok))
            {
                ListResourcesLibrary = answer.Value;
            }
            else
            {
                LastException = answer.Exception;
            }
            
            LoadingResourcesLibSite = false;
            CurrentTab = TabSelected.BU;
        }

        public async Task LoadListResourcesBudget(LoadType loadType)
        {
            LoadingResourcesLibBudget = true;
            
            // EmplacementBudget narrows the budget list and should be set before this command
            // runs.
            QueryAnswer<ObservableCollection<RessourceDto>> answer = await serviceRessources.GetResourcesListBudgetAsync(new RessourceBudgetChantierParameters(GlobaleContext.Dossier.Code, GlobaleContext.WorkSite.Code, EmplacementBudget), loadType);
            if (answer.Status == (ResponseStatus.Ok))
            {
                // The budget list depends on EmplacementBudget at the moment of the call; changing
                // the location afterwards leaves this list showing the old location's resources
                // until the command runs again.
                ListResourcesBudget = answer.Value;
            }
            else
            {
                LastException = answer.Exception;
            }
            
            LoadingResourcesLibBudget = false;
            CurrentTab = TabSelected.Budget;
        }

        /// <summary>
        /// Only base and library keys need a second call for detail; site and budget lists already
        /// carry full resources.
        /// </summary>
        public async Task LoadRessourceBBase(KeyDto key)
        {
            // key.Code is read before the request, so a null key throws here; only the dossier
            // code and the key code are sent, with no site.
            QueryAnswer<RessourceDto> answer = await serviceRessources.GetRessourceBBaseAsync(new RessourceParameters(GlobaleContext.Dossier.Code, key.Code));
            if (answer.Status == (ResponseStatus.Ok))
            {
                // On failure Ressource keeps whatever resource was fetched before, so a caller
                // reading it after a failed fetch sees the previous selection.
                Ressource = answer.Value;
            }
            else
            {
                LastException = answer.Exception;
            }
        }
        
        public async Task LoadRessourceBU(KeyDto key)
        {
            // Takes the same dossier and key parameters as the base fetch but goes to the library
            // call, so keys from ListResourcesLibrary belong here and base keys belong in
            // LoadRessourceBBase.
            QueryAnswer<RessourceDto> answer = await serviceRessources.GetRessourceBUAsync(new RessourceParameters(GlobaleContext.Dossier.Code, key.Code));
            if (answer.Status == (ResponseStatus.Ok))
            {
                // Both detail methods write the same Ressource property, so whichever fetch
                // finishes last decides the value, whatever list the key came from.
                Ressource = answer.Value;
            }
            else
            {
                LastException = answer.Exception;
            }
        }
        #endregion
    
    }

}
