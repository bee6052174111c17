/*
 * Loads worksite keys for the current dossier and user into two bindable collections, builds a
 * welcome text from the connected user, resolves a chosen worksite into the shared GlobaleContext,
 * and exposes access flags from the rights service. Loading and selection go through the worksite
 * data service; a non-Ok answer is stored in LastException instead of throwing, and existing state
 * is left as it was. GlobaleContext supplies the dossier and user for loading and receives the
 * selected worksite.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class DashboardViewModel : BaseViewModel
    {
        readonly IWorksiteDataService worksiteDataService;
        readonly IDashboardUserRightsService dashboardUserRightsService;

        /// <summary>
        /// Each of these two fields gets its own collection built from the same response, so adding
        /// or removing items in one does not touch the other.
        /// </summary>
        private ObservableCollection<KeyDto> listConstructionSites;
        private ObservableCollection<KeyDto> sourceWorksites;

        public ObservableCollection<KeyDto> ListConstructionSites
        {
            get => listConstructionSites;
            set
            {
                // ObservableCollection does not override Equals, so this compares references:
                // assigning the same instance raises no notification, while any new instance does,
                // even with identical items.
                if (Equals(listConstructionSites, value))
                {
                    return;
                }

                listConstructionSites = value;
                OnPropertyChanged(nameof(ListConstructionSites));
            }
        }

        public ObservableCollection<KeyDto> SourceWorksites
        {
            get => sourceWorksites;
            set
            {
                if (Equals(sourceWorksites, value))
                {
                    return;
                }

                sourceWorksites = value;
                OnPropertyChanged(nameof(SourceWorksites));
            }
        }

        public DashboardViewModel(IWorksiteDataService worksiteDataService, IDashboardUserRightsService dashboardUserRightsService)
        {
            this.worksiteDataService = worksiteDataService;
            this.dashboardUserRightsService = dashboardUserRightsService;
        }

        [LoadingIndicator("Chargement des informations mise en cache...")]
        public void LoadSavedInformations()
        {
            SetWelcomeText();
        }

        [LoadingIndicator("Récupération des chantiers")]
        public async Task LoadConstructionSites(LoadType loadType)
        {
            // With no dossier, or an empty dossier code, nothing is loaded and both collections
            // keep their current contents.
            if (!string.IsNullOrEmpty(GlobaleContext.Dossier?.Code))
            {
                var queryParameters = new KeyChantierParameters(GlobaleContext.Dossier.Code, GlobaleContext.UserConnected.Code);
                var response = await worksiteDataService.GetWorksiteKeysAsync(queryParameters, loadType);
                // A failed answer leaves the previously loaded collections in place and only
                // records the exception.
                if (response.Status == ResponseStatus.Ok)
                {
                    SourceWorksites = new ObservableCollection<KeyDto>(response.Value);
                    ListConstructionSites = new ObservableCollection<KeyDto>(response.Value);
                }
                else
                {
                    LastException = response.Exception;
                }
            }
        }

        /// <summary>
        /// A new Command is built on each read; a null parameter, for example when no
        /// CommandParameter is bound, loads from the server.
        /// </summary>
        public ICommand RefreshChantierCommand => new Command<LoadType?>(
            async loadType => await LoadConstructionSites(loadType ?? LoadType.LoadFromServer));

        string welcomeText = "Bienvenue sur Fensatro";
        public string WelcomeText
        {
            get => welcomeText;
            set
            {
                // Ordinal comparison, so a value differing only in case or culture-specific form
                // still counts as a change.
                if (string.Equals(welcomeText, value, StringComparison.Ordinal))
                {
                    return;
                }

                welcomeText = value;
                OnPropertyChanged(nameof(WelcomeText));
            }
        }

        public async Task<QueryAnswer<ChantierDto>> SetChantier(KeyDto keyChantier)
        {
            var parameters = new ChantierParameters
            {
                Code = keyChantier.Code,
            };

            var worksite = await worksiteDataService.GetWorksiteAsync(parameters);

            // GlobaleContext.WorkSite changes only on success; the answer is returned either way
            // so the caller can check Status.
            if (worksite.Status == ResponseStatus.Ok)
                GlobaleContext.WorkSite = worksite.Value;
            else
                LastException = worksite.Exception;

            return worksite;
        }

        private void SetWelcomeText()
        {
            // Without a connected user, the welcome text keeps its current value, initially the
            // default greeting.
            if (GlobaleContext.UserConnected == null)
                return;

            WelcomeText = $"Bienvenue {GlobaleContext.UserConnected?.Description}";
        }

        /// <summary>
        /// These flags are computed on every read from the current user and raise no change
        /// notification, so bindings refresh only when re-read.
        /// </summary>
        public bool CanAccessSaisieDepense => dashboardUserRightsService.CanAccessSaisieDepense(GlobaleContext.UserConnected);
        public bool CanAccessSaisieMO => dashboardUserRightsService.CanAccessSaisieMO(GlobaleContext.UserConnected);
        public bool CanAccessSaisieML => dashboardUserRightsService.CanAccessSaisieML(GlobaleContext.UserConnected);
        /// <summary>
        /// Comment entry is allowed when the user may enter either MO or ML.
        /// </summary>
        public bool CanAccessSaisieCommentaires => dashboardUserRightsService.CanAccessSaisieMO(GlobaleContext.UserConnected) || dashboardUserRightsService.CanAccessSaisieML(GlobaleContext.UserConnected);
        public bool CanAccessGED => dashboardUserRightsService.CanAccessGED(GlobaleContext.UserConnected);
    }
}
