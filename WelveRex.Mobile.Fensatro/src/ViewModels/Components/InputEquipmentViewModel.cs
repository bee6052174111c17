using System;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Global;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.Data.Api;
using Xamarin.CommunityToolkit.ObjectModel;

namespace WelveRex.Mobile.Fensatro.ViewModels.Components
{
    public partial class InputEquipmentViewModel
    {
        /// <summary>
        /// The equipment service is stored in a field named for non-conformity notices; every call
        /// below goes through it.
        /// </summary>
        public InputEquipmentViewModel(
            IInputEquipmentService inputNonConformityNoticeService
        )
        {
            _inputNonConformityNoticeService = inputNonConformityNoticeService;
            // Starts with an empty grouped collection so the list binding never sees null before
            // the first refresh.
            listInputEquipmentLines = new ObservableRangeCollection<InputEquipmentLineGroup>();
        }

        public async Task RefreshEquipmentLineList()
        {
            await _inputNonConformityNoticeService.RefreshEquipmentLineList();
        }
    }
}
