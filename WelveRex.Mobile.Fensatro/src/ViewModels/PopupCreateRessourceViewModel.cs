/*
 * Collects the fields of a new resource and fills family and unit from picker popups. It then
 * sends the creation to the resources service under the current dossier's code. Changing Code,
 * Description, CodeFamille or CodeUnite re-notifies RessourceCanBeCreated so the view can enable
 * creation. PrixU takes no part in that check and may stay at zero. The currency and its price
 * decimals are read from the dossier's default currency on each access.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Views;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// A new resource of the dossier's library: code, label, family, unit price and unit, all
    /// required before it can be created.
    /// </summary>
    public class PopupCreateRessourceViewModel : BaseViewModel
    {
        private readonly IResourcesDataService resourcesDataService;
        private readonly IPopupNavigation popupNavigation;

        private string code;
        private string description;
        private string codeFamille;
        private string codeUnite;
        private double prixU;

        public string Code
        {
            get => code;
            // SetProperty calls onChanged only when the value really differs, so setting the same
            // code again raises neither notification.
            set => SetProperty(ref code, value, onChanged: () => OnPropertyChanged(nameof(RessourceCanBeCreated)));
        }

        public string Description
        {
            get => description;
            set => SetProperty(ref description, value, onChanged: () => OnPropertyChanged(nameof(RessourceCanBeCreated)));
        }

        public string CodeFamille
        {
            get => codeFamille;
            set => SetProperty(ref codeFamille, value, onChanged: () => OnPropertyChanged(nameof(RessourceCanBeCreated)));
        }

        public string CodeUnite
        {
            get => codeUnite;
            set => SetProperty(ref codeUnite, value, onChanged: () => OnPropertyChanged(nameof(RessourceCanBeCreated)));
        }

        public double PrixU
        {
            get => prixU;
            set => SetProperty(ref prixU, value);
        }

        public DeviseDto Devise => GlobaleContext.Dossier.DeviseDefaut;

        public int DecimalePrixUnitaire => GlobaleContext.Dossier.DeviseDefaut.DecimalePUArticle;

        /// <summary>
        /// Code and Description must hold more than whitespace, while family and unit only need to
        /// be non-empty. For example, a Code of "  " keeps creation disabled.
        /// </summary>
        public bool RessourceCanBeCreated =>
            !string.IsNullOrWhiteSpace(Code) && !string.IsNullOrWhiteSpace(Description) && !string.IsNullOrEmpty(CodeFamille) && !string.IsNullOrEmpty(CodeUnite);

        public PopupCreateRessourceViewModel(IResourcesDataService resourcesDataService, IPopupNavigation popupNavigation)
        {
            this.resourcesDataService = resourcesDataService;
            this.popupNavigation = popupNavigation;
        }

        /// <summary>
        /// Pushes the family list popup and awaits its PageClosedTask. A result that is not a
        /// KeyDto, null included, leaves CodeFamille unchanged.
        /// </summary>
        public async Task SelectFamily()
        {
            var popupFamille = new PopupListFamille();
            await popupNavigation.PushAsync(popupFamille);

            if (await popupFamille.PageClosedTask is KeyDto result)
            {
                CodeFamille = result.Code;
            }
        }

        /// <summary>
        /// Same flow as SelectFamily, but only a UniteDto result sets CodeUnite.
        /// </summary>
        public async Task SelectUnite()
        {
            var popupUnite = new PopupUniteSelect();
            await popupNavigation.PushAsync(popupUnite);

            if (await popupUnite.PageClosedTask is UniteDto result)
            {
                CodeUnite = result.Code;
            }
        }

        /// <summary>
        /// A refused creation shows the server's reason and answers without a value.
        /// </summary>
        [LoadingIndicator("Création de la ressource...")]
        public async Task<QueryAnswer<RessourceDto>> CreateRessourceAsync()
        {
            // Code.Trim() throws on a null Code, so this must run only once RessourceCanBeCreated
            // is true. Only the code is trimmed; the other fields are sent as entered.
            QueryAnswer<RessourceDto> answer = await resourcesDataService.CreateRessourceAsync(new RessourceCreationParameters
            {
                Dossier = GlobaleContext.Dossier.Code,
                Code = Code.Trim(),
                Description = Description,
                CodeFamille = CodeFamille,
                CodeUnite = CodeUnite,
                PrixU = PrixU
            });

            // A refused answer is still returned, so the caller must check Status itself. On
            // success no field of this view model is cleared.
            if (answer.Status != ResponseStatus.Ok)
            {
                LastException = answer.Exception;
                await ShowSimpleMessageAsync("Erreur", answer.Exception?.Message);
            }

            return answer;
        }
    }
}
