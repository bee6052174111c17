/*
 * Popup for choosing a unit: a view model from the service provider feeds its list, and a tapped
 * item is only a key that the view model resolves before anything is returned.
 */
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Syncfusion.ListView.XForms;
using System.Linq;
using WelveRex.Mobile.Fensatro.Dto;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupUniteSelect : AwaitableRgPopup
    {
        private readonly PopupSelectUniteViewModel viewModel;
        public PopupUniteSelect()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectUniteViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Started like the supplier popup, not awaited, so the list may fill after appearing.
            Task.Run(() => { viewModel.LoadUniteCommand.Execute(LoadType.UseCache); });
        }
        private async void OnElementTapped(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                var elt = e.AddedItems.FirstOrDefault() as KeyDto;
                // The tapped key (null if nothing usable was added) is resolved into
                // viewModel.Unite; when that stays null, no result is set and the popup remains
                // open for another choice.
                await viewModel.LoadUnite(elt);
                if (viewModel.Unite != null)
                {
                    SetResultPopup(viewModel.Unite);
                    await PopupNavigation.Instance.PopAsync();
                }
            }
        }
    }
}
