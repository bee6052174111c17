/*
 * Page whose button swaps the app's root for a new AppFlyoutShell and then opens ItemsPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // This must run before navigating, because Shell.Current reads the application's
            // current main page.
            Xamarin.Forms.Application.Current.MainPage = new AppFlyoutShell();

            // The leading "//" makes ItemsPage an absolute route within the new shell.
            await Shell.Current.GoToAsync("//ItemsPage");
        }
    }
}
