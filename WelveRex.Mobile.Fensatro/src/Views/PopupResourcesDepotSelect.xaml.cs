/*
 * Shows a popup listing resource depots, which starts loading from cache when it appears. When the
 * user selects an entry, it loads that entry's resource through the view model, stores it as the
 * popup's result and closes the popup. The view model comes from the service provider and also
 * serves as the binding context.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupResourcesDepotSelect : AwaitableRgPopup
    {
        private readonly PopupSelectResourcesDepotViewModel viewModel;
        public PopupResourcesDepotSelect()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectResourcesDepotViewModel>();
            // Taps on the background do not dismiss the popup.
            CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load runs on a thread-pool thread and is not awaited, so OnAppearing returns at
            // once.
            Task.Run(() => viewModel.LoadResourcesDepotCommand.Execute(LoadType.UseCache));
        }

        private async void OnElementTapped(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                // If the first added item is missing or not a KeyDto, item is null and is still
                // passed on.
                var item = e.AddedItems.FirstOrDefault() as KeyDto;
                await viewModel.LoadRessource(item);
                // Ressource is read only after LoadRessource has finished for the selected item.
                SetResultPopup(viewModel.Ressource);
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
