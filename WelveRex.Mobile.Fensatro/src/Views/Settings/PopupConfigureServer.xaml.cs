/*
 * Shows a server-configuration popup bound to a view model from the service provider, and on close
 * records a true result before popping itself.
 */
using System;

using Rg.Plugins.Popup.Services;

using WelveRex.Mobile.Fensatro.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupConfigureServer : AwaitableRgPopup
    {
        public PopupConfigureServer()
        {
            InitializeComponent();

            // The view model is resolved from the app's service provider rather than created here.
            BindingContext = Dependencies.ServiceProvider.GetService<PopupConfigureServerViewModel>();
        }

        private async void ClosePage(object sender, EventArgs e)
        {
            // The result is set before the popup is removed from the popup navigation stack.
            SetResultPopup(true);

            await PopupNavigation.Instance.PopAsync();
        }
    }
}
