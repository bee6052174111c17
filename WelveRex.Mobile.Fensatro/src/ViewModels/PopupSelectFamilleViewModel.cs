/*
 * Loads the family keys of the current dossier into ListElement for a selection popup.
 * RefreshListCommand calls GetData, using a server load when its parameter is null. On success the
 * list is replaced; on failure the exception goes to LastException. GetData reads the dossier code
 * from GlobaleContext, so a dossier must be set before it runs.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    internal class PopupSelectFamilleViewModel : BaseViewModel
    {
        public ObservableCollection<KeyDto> ListElement
        {
            get => _listelements;
            set
            {
                if (Equals(_listelements, value)) return;
                _listelements = value;
                OnPropertyChanged(nameof(ListElement));
            }
        }
        /// <summary>
        /// Each read of this property builds a new Command, so bindings that read it again get a
        /// different instance.
        /// </summary>
        public Command<LoadType?> RefreshListCommand => new Command<LoadType?>(async loadType => await GetData(loadType ?? LoadType.LoadFromServer));

        /// <summary>
        /// Starts as null rather than empty, so ListElement is null until the first successful
        /// load.
        /// </summary>
        private ObservableCollection<KeyDto> _listelements;
        readonly IFamilyDataService familyService;

        public PopupSelectFamilleViewModel(IFamilyDataService familyService)
        {
            this.familyService = familyService;
        }

        [RefreshList]
        public async Task<QueryAnswer<ObservableCollection<KeyDto>>> GetData(LoadType loadType)
        {
            // This call needs GlobaleContext.Dossier to be set, because its Code scopes the family
            // query.
            QueryAnswer<ObservableCollection<KeyDto>> result = await familyService.GetFamilyKeysAsync(new KeyFamilleParameters(GlobaleContext.Dossier.Code), loadType);
            if (result.Status == ResponseStatus.Ok)
            {
                ListElement = result.Value;
            }
            else
            {
                LastException = result.Exception;
            }
            // The answer is returned whatever its status, so callers can see a failure as well as
            // a success.
            return result;
        }
    }
}
