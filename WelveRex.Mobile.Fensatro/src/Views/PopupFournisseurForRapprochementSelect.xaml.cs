/*
 * Popup page that lists suppliers from a view model taken from the service provider and returns
 * the one the user taps as its result. The list starts loading each time the popup appears, and a
 * selection sets the result and then closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupFournisseurForRapprochementSelect : AwaitableRgPopup
    {
        private readonly PopupSelectFournisseurForRapprochementViewModel viewModel;

        public PopupFournisseurForRapprochementSelect()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectFournisseurForRapprochementViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load runs on a thread-pool task and is not awaited, so the popup appears before
            // the list is filled.
            _ = System.Threading.Tasks.Task.Run(() => viewModel.LoadFournisseursList(LoadType.UseCache));
        }

        private async void CollectionSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Only the first newly added item counts, so a deselection, which adds nothing, leaves
            // the popup open.
            if (e.AddedItems.FirstOrDefault() is KeyDto selectedFournisseur)
            {
                SetResultPopup(selectedFournisseur);
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}
