using System;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static IServiceProvider Services => Dependencies.ServiceProvider;

        public App()
        {
            InitializeComponent();

            Barrel.ApplicationId = "WelveRex.Mobile.Fensatro";
            // The cache reads its data back with the default settings: let them know the Dto
            // interfaces too.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings().ConfigureMobileDtoConverters();

            MainPage = new NavigationPage(new LoginPage());
        }
    }
}
