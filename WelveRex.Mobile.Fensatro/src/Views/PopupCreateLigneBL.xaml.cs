/*
 * Hosts a popup for building one line: it resolves its view model from the service provider, binds
 * to it, and passes each selection or creation button event on to it. On validation it either
 * hands back the view model's line and closes, or keeps the popup open with an alert.
 */
using System;

using WelveRex.Mobile.Fensatro.ViewModels;

using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupCreateLigneBL : AwaitableRgPopup
    {
		private readonly CreateLineDeliveryOrderViewModel viewModel;

		public PopupCreateLigneBL ()
		{
            InitializeComponent();
            // The field and BindingContext hold the same instance, so handlers act on the object
            // the view is bound to.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<CreateLineDeliveryOrderViewModel>();
        }

        async void SelectRessource(object sender, EventArgs e)
        {
            await viewModel.SelectResource();
        }

        async void SelectFamily(object sender, EventArgs e)
        {
            await viewModel.SelectFamily(); 
        }

        async void SelectUnite(object sender, EventArgs e)
        {
            await viewModel.SelectUnite();
        }

        async void SelectEmplacement(object sender, EventArgs e)
        {
            await viewModel.SelectEmplacementBudget();
        }

        async void CreateRessource(object sender, EventArgs e)
        {
            await viewModel.CreateRessource();
        }

        async void Validate(object sender, EventArgs e)
        {
            if (viewModel.LineCanBeCreated)
            {
                // The result is set before the popup is popped, so it is already in place when the
                // popup closes.
                SetResultPopup(viewModel.Line);
                await PopupNavigation.Instance.PopAsync(true);
            }
            else
            {
                // Only the alert is shown here; the popup stays open so the user can complete the
                // line.
                await DisplayAlert("Erreur", "Impossible d'ajouter cette ligne: Le code ou la famille est manquant", "OK");
            }
        }
    }
}
