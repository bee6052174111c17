/*
 * Shows a popup form for creating a resource, bound to a view model taken from the service
 * provider. The family and unit handlers pass straight to that view model. Validation asks the
 * view model to create the resource only when creation is allowed, hands a non-null result back
 * through the popup result, and then closes the popup.
 */
using System;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;


namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class PopupCreateRessource : AwaitableRgPopup
    {
        private readonly PopupCreateRessourceViewModel viewModel;

        public PopupCreateRessource()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupCreateRessourceViewModel>();
        }

        private async void SelectFamily(object sender, EventArgs e) => await viewModel.SelectFamily();

        private async void SelectUnite(object sender, EventArgs e)  => await viewModel.SelectUnite();

        private async void Validate(object sender, EventArgs e)
        {
            if (viewModel.RessourceCanBeCreated) 
            {
                QueryAnswer<Dto.RessourceDto> answer = await viewModel.CreateRessourceAsync();
                // A null value leaves the popup open so the user can correct the input.
                if (answer.Value != null)
                {
                    // The result is recorded before the popup is removed from the navigation
                    // stack.
                    this.SetResultPopup(answer.Value);
                    await PopupNavigation.Instance.PopAsync(animate: true);
                }
            } 
        }
    }
}
