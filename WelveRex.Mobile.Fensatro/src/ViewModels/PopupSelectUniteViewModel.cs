/*
 * Loads a list of unite keys for the current dossier, then loads a single unite picked by key, and
 * exposes both as bindable properties. The command runs the list load, and LoadUnite is called
 * separately with a key from that list. When a service answer fails, its exception goes to
 * LastException and the current values stay as they were.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using Xamarin.Forms;
using MethodBoundaryAspect.Fody.Attributes;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    internal class PopupSelectUniteViewModel : BaseViewModel
    {
        private readonly IUniteDataService serviceUnite;

        private ObservableCollection<KeyDto> _ListUnite;
        private UniteDto _Unite;

        public ObservableCollection<KeyDto> ListUnite
        {
            get => _ListUnite;
            set
            {
                // An equal value raises no PropertyChanged, so assigning the same collection
                // instance again does not trigger a rebind.
                if (Equals(_ListUnite, value)) return;
                _ListUnite = value;
                OnPropertyChanged();
            }
        }

        public UniteDto Unite
        {
            get => _Unite;
            set
            {
                if (Equals(_Unite, value)) return;
                _Unite = value;
                OnPropertyChanged();
            }
        }

        public ICommand LoadUniteCommand
        {
            // A new Command is built on every read. A null parameter falls back to LoadFromServer,
            // so a binding with no CommandParameter loads from the server.
            get => new Command<LoadType?>(async loadType => await LoadListUniteAsync(loadType ?? LoadType.LoadFromServer));
        }

        public PopupSelectUniteViewModel(IUniteDataService serviceUnite)
        {
            this.serviceUnite = serviceUnite;
        }

        [RefreshList]
        public async Task LoadListUniteAsync(LoadType loadType)
        {
            // The dossier code is read from the global context, so GlobaleContext.Dossier must be
            // set before this runs.
            KeyUniteParameters parameters = new KeyUniteParameters(Models.GlobaleContext.Dossier.Code);

            var answer = await serviceUnite.GetKeysAsync(parameters, loadType);

            if (answer.Status == ResponseStatus.Ok)
                ListUnite = answer.Value;
            else
                LastException = answer.Exception;

            // This is cleared on both success and failure, so the refresh indicator stops even
            // when the call fails.
            RefreshingList = false;

        }

        public async Task LoadUnite(KeyDto key)
        {
            // key.Code selects the unite within the current dossier, so key must not be null.
            UniteParameters parameters = new UniteParameters(Models.GlobaleContext.Dossier.Code, key.Code);

            var answer = await serviceUnite.GetUniteAsync(parameters);

            if(answer.Status == ResponseStatus.Ok)
            {
                Unite = answer.Value;
            }
            else LastException = answer.Exception;
        }
    }
}
