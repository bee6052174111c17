/*
 * Runs the login screen: the page binds to a LoginViewModel taken from the service provider and
 * hands user actions to it. Each time the page appears, it reloads saved values, asks for the web
 * service version and logs out on a background thread. If no base address is set, it then opens
 * the server settings popup. The login button calls Login only once a user code and a dossier code
 * are both chosen, then opens the dashboard or shows an error.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views.Components;
using WelveRex.Mobile.Fensatro.Views.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class LoginPage : FensatroContentPage
    {
        private readonly LoginViewModel viewModel;

        public LoginPage()
        {
            InitializeComponent();

            // The same instance is the binding context and the field the handlers use, so bindings
            // and handlers share one state.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<LoginViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);

            // This work runs off the UI thread, which is why the popup is sent back to the main
            // thread.
            Task.Run(() =>
            {
                viewModel.LoadSavedInformations();
                viewModel.GetWebServiceVersion();
                viewModel.Logout();
                if (viewModel != null)
                {
                    if (string.IsNullOrEmpty(Services.Constants.BaseAddress))
                    {
                        Device.InvokeOnMainThreadAsync(() =>
                        {
                            OpenURLPopup(null, null);
                        });
                    }
                }
            });
        }

        async void OpenUserSelection(object sender, EventArgs e)
        {
            viewModel.SelectUtilisateurCommand.Execute(LoadType.LoadFromServer);
        }

        async void OpenDossierSelection(object sender, EventArgs e)
        {
            viewModel.SelectDossierCommand.Execute(LoadType.LoadFromServer);
        }

        async void OpenURLPopup(object sender, EventArgs e)
        {
            AwaitableRgPopup popupServerSettings = new PopupConfigureServer();

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupServerSettings, true);

            // PageClosedTask completes when the popup closes; only a true result asks for the
            // version again, and false or a non-bool result is ignored.
            var result = await popupServerSettings.PageClosedTask;

            if (result is bool isSelected)
            {
                if (isSelected)
                {
                    viewModel.GetWebServiceVersion();
                }
            }
        }

        private async void SfButton_Clicked(object sender, EventArgs e)
        {
            // Taps do nothing while a login is busy or until both codes are non-empty.
            if (!viewModel.IsBusy)
            {
                if (string.IsNullOrEmpty(viewModel.KeyUtilisateur?.Code) == false)
                {
                    if (string.IsNullOrEmpty(viewModel.KeyDossier?.Code) == false)
                    {
                        var result = await viewModel.Login();

                        // Statuses other than Ok and Failed leave the page as it is, with no
                        // message.
                        if (result == ConnectionStatus.Ok)
                        {
                            var dashboard = new Dashboard();

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PushAsync(dashboard);
                            });
                        }
                        else if (result == ConnectionStatus.Failed)
                        {
                            await Device.InvokeOnMainThreadAsync(async () => { await DisplayAlert("Erreur", "Mauvais identifiant ou mot de passe", "OK"); });
                        }
                    }
                }
            }
        }
    }
}
