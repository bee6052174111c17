/*
 * Popup for editing a line: the view model comes from the service provider and serves as the
 * binding context. The selection handlers hand their work to that view model. Validation checks
 * that the line may be modified, sets the line as the popup result and then closes the popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupModifyLigneBL : AwaitableRgPopup
    {
        private readonly ModifyLineDeliveryOrderViewModel viewModel;

        public PopupModifyLigneBL()
        {
            InitializeComponent();
            
            // The same instance is kept in the field so that the handlers act on the view model
            // the XAML is bound to, not on a new one from the provider.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<ModifyLineDeliveryOrderViewModel>();
        }

        private async void SelectFamily(object sender, EventArgs e)
        {
            await viewModel.SelectFamily();
        }
        
        private async void SelectUnite(object sender, EventArgs e)
        {
            await viewModel.SelectUnite();
        }
        
        private async void SelectEmplacement(object sender, EventArgs e)
        {
            await viewModel.SelectEmplacementBudget();
        }
   
        private async void Validate(object sender, EventArgs e)
        {
            // When this is false, an alert is shown and the popup stays open with no result set.
            if (!viewModel.LineCanBeModified)
            {
                await DisplayAlert("Erreur", "Impossible de modifier cette ligne: Le code ou la famille est manquant", "OK");
                return;
            }
            
            // The result is set before the popup is popped, so it is already in place when the
            // page closes.
            SetResultPopup(viewModel.Line);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
