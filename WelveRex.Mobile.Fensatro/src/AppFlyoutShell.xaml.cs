/*
 * Swaps the app's root page from the flyout's event handlers: going home or pressing back installs
 * a new MainAppShell, and disconnecting clears stored tokens before showing the login page.
 */
using System;
using Xamarin.Essentials;
using WelveRex.Mobile.Fensatro.Services.Communication;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro
{
    public partial class AppFlyoutShell : Xamarin.Forms.Shell
    {
        public AppFlyoutShell ()
		{
			InitializeComponent ();
        }

        private void GoHome(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MainAppShell();
        }
        private async void Disconnect(object sender, EventArgs e)
        {            
            // Awaited so the tokens are emptied before the login page appears.
            await TokenStorage.EmptyTokenAsync();
            Application.Current.MainPage = new LoginPage();
        }

        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage = new MainAppShell();
            // MainPage was just assigned, so this reports the back press as handled.
            return (Application.Current.MainPage != null);
        }
	}
}
