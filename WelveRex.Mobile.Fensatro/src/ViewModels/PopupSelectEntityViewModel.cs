/*
 * Loads the keys a given user may choose from in a selection popup and exposes them as a bindable
 * list. RefreshEntitiesCommand runs LoadEntitiesList, asking the dossier service for keys matching
 * CodeUtilisateur. On success the whole list is replaced; on failure the service's exception goes
 * to LastException and the previous list stays as it was.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupSelectEntityViewModel : BaseViewModel
    {
        public ICollection<KeyDto> ListEntities
        {
            get => _listentities;
            set
            {
                // Setting the same collection instance again, or null over null, raises no change
                // notification.
                if (Equals(_listentities, value)) return;
                _listentities = value;
                OnPropertyChanged(nameof(ListEntities));
            }
        }


        private ICollection<KeyDto> _listentities = new System.Collections.ObjectModel.ObservableCollection<KeyDto>();
        /// <summary>
        /// This is a plain field with no change notification; it is read only when a load runs, so
        /// it must be set before the command executes.
        /// </summary>
        public string CodeUtilisateur;

        public ICommand RefreshEntitiesCommand
        {
            get
            {
                // The command is created once and cached, so every read returns the same instance.
                // A null command parameter falls back to a server load.
                return _refreshEntitiesCommand ??
                       (_refreshEntitiesCommand = new Command<LoadType?>(async loadType => await LoadEntitiesList(loadType ?? LoadType.LoadFromServer)));
            }
        }

        private ICommand _refreshEntitiesCommand;
        private readonly IDossierDataService dossierService;


        public PopupSelectEntityViewModel(IDossierDataService dossierService)
        {
            this.dossierService = dossierService;
        }

        [RefreshList]
        public async Task<QueryAnswer> LoadEntitiesList(LoadType loadType)
        {
            // The answer is returned whatever its status, so callers can inspect the failure too.
            var result = await dossierService.GetKeysByUser(new KeyDossierParameters(CodeUtilisateur), loadType);
            if (result.Status == ResponseStatus.Ok)
            {
                ListEntities = result.Value;
            }
            else
            {
                LastException = result.Exception;
            }
            return result;
        }

    }
}
