/*
 * Builds the app's service provider from the chained registration extensions, keeps it in a static
 * property, and returns the App instance resolved from it.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.ViewModels.ChantierTabbedPage;

namespace WelveRex.Mobile.Fensatro
{
    public static class Dependencies
    {
        public static IServiceProvider ServiceProvider { get; set; }
        public static App Init()
        {
            ServiceProvider = DependencyInjectionContainer.ConfigureServices(new ServiceCollection())
                .ConfigureViewModel()
                .ConfigureApiService()
                .ConfigureUserRightsService()
                .BuildServiceProvider();

            // App is registered as a singleton, so any later resolve from this provider returns
            // this same instance.
            return ServiceProvider.GetService<App>();
        }
    }
}
