/*
 * Keeps a grouped equipment-line collection for the view to bind to, and passes refresh requests
 * to the injected input-equipment service.
 */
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
        public InputEquipmentViewModel(
            IInputEquipmentService inputEquipmentService
        )
        {
            _inputEquipmentService = inputEquipmentService;
            // The list starts empty so the list view's ItemsSource binding gets a collection
            // instead of null before any data loads.
            listInputEquipmentLines = new ObservableRangeCollection<InputEquipmentLineGroup>();
        }

        public async Task RefreshEquipmentLineList()
        {
            await _inputEquipmentService.RefreshEquipmentLineList();
        }
    }
}
