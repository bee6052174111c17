/*
 * Holds the state of an equipment selection popup: the equipment keys for one nature, the items
 * picked in the view, the chosen equipment, and a loading flag for the view. LoadEquipmentList
 * queries the equipment service with NatureML, but only when GlobaleContext has a dossier. Without
 * a dossier the list is left as it is, and only the loading flag goes on and off. NatureML starts
 * at -1, and that value is sent as is unless it is set first. OpenCloseSearch toggles the search
 * area.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class PopupSelectEquipmentViewModel : BaseViewModel
    {
        /// <summary>
        /// Typed as object rather than KeyDto, so it accepts whatever items the view places in it.
        /// </summary>
        public ObservableCollection<object> ListSelectedEquipmentKeys
        {
            get => _listSelectedEquipmentKeys;
            set
            {
                if (Equals(_listSelectedEquipmentKeys, value)) return;
                _listSelectedEquipmentKeys = value;
                OnPropertyChanged(nameof(ListSelectedEquipmentKeys));
            }
        }

        public ObservableCollection<KeyDto> ListEquipmentKeys
        {
            get => _listEquipmentKeys;
            set
            {
                if (Equals(_listEquipmentKeys, value)) return;
                _listEquipmentKeys = value;
                OnPropertyChanged(nameof(ListEquipmentKeys));
            }
        }

        public MaterielDto SelectedEquipment
        {
            get => _selectedEquipment;
            set
            {
                if (Equals(_selectedEquipment, value)) return;
                _selectedEquipment = value;
                OnPropertyChanged(nameof(SelectedEquipment));
            }
        }
        public int NatureML
        {
            get => _natureml;
            set
            {
                if (_natureml == value) return;
                _natureml = value;
                OnPropertyChanged(nameof(NatureML));
            }
        }
        public bool LoadingEquipmentList
        {
            get => _loadingequipmentlist;
            set
            {
                if (_loadingequipmentlist == value) return;
                _loadingequipmentlist = value;
                OnPropertyChanged(nameof(LoadingEquipmentList));
            }
        }

        private ObservableCollection<object> _listSelectedEquipmentKeys = new ObservableCollection<object>();
        private ObservableCollection<KeyDto> _listEquipmentKeys = new ObservableCollection<KeyDto>();
        private MaterielDto _selectedEquipment;
        /// <summary>
        /// -1 is the value used for the nature query until a caller assigns a real nature.
        /// </summary>
        private int _natureml = -1;
        private bool _loadingequipmentlist;
        private readonly IEquipmentDataService equipmentDataService;

        public PopupSelectEquipmentViewModel(IEquipmentDataService equipmentDataService)
        {
            this.equipmentDataService = equipmentDataService;
        }
         
        public async Task LoadEquipmentList(LoadType loadType)
        {
            // The flag is raised before the dossier check, so it is true while the service call is
            // awaited and cleared on both paths.
            LoadingEquipmentList = true;
            if (GlobaleContext.Dossier != null)
            {
                // The nature parameter is taken from NatureML at call time; changing NatureML
                // later does not reload the list.
                QueryAnswer<ObservableCollection<KeyDto>> result = await equipmentDataService.GetKeysByNatureAsync(new KeyMaterielNatureParameters(NatureML), loadType);

                if (result.Status == ResponseStatus.Ok)
                {
                    // The service's collection replaces the existing one rather than being merged
                    // into it, so earlier items are dropped.
                    ListEquipmentKeys = result.Value;
                }
                else
                {
                    LastException = result.Exception;
                }
                // RefreshingList is reset after either outcome, but only when a dossier was
                // present.
                RefreshingList = false;
            }
            LoadingEquipmentList = false;
        }

        public async Task OpenCloseSearch()
        {
            IsSearchVisible = !IsSearchVisible;
            // Task.FromResult is already complete, so the toggle takes effect at once and the
            // method finishes synchronously.
            await Task.FromResult(IsSearchVisible);
        }
    }
}
