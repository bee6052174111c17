/*
 * Registers the app's services in a Microsoft dependency injection collection through four
 * extension methods. Each method returns the same collection, so the calls can be chained. Popup
 * navigation and App are singletons, the data, REST and user-rights services are scoped, and view
 * models are transient. Registrations are only read when a service is resolved, so the order of
 * the chained calls does not matter, but a type registered twice resolves to its last
 * registration.
 */
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Services.Communication;
using WelveRex.Mobile.Fensatro.ViewModels;
using Rg.Plugins.Popup.Contracts;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights;
using WelveRex.Mobile.Fensatro.ViewModels.ChantierTabbedPage;

namespace WelveRex.Mobile.Fensatro
{
    public static class DependencyInjectionContainer
    {
        /// <summary>
        /// Registers the infrastructure services, including App itself. Init calls this first with
        /// a fresh collection and chains the other methods onto its result.
        /// </summary>
        public static IServiceCollection ConfigureServices(this IServiceCollection services)
        {
            #region PopUp
            // The factory hands back the plugin's shared static instance, so every resolve yields
            // that one object rather than one built by the container.
            services.AddSingleton<IPopupNavigation>(instance => PopupNavigation.Instance);
            #endregion

            #region Services
            // As a singleton, the App built by Init is the only instance for the provider's
            // lifetime, and its constructor dependencies are resolved on that first resolve.
            services.AddSingleton<App>();
            services.AddScoped<IPingService, PingService>();
            // The logger comes from the Xamarin.Forms DependencyService, which looks up the
            // platform-specific implementation. The factory runs once per scope, and once per
            // provider when resolved from the root.
            services.AddScoped<ILoggerService>(instance => DependencyService.Get<ILoggerService>());
            #endregion

            return services;
        }

        /// <summary>
        /// These are scoped registrations. Resolved from the root provider without a created scope,
        /// each behaves like a single shared instance, while each created scope gets its own.
        /// </summary>
        public static IServiceCollection ConfigureApiService(this IServiceCollection services)
        {
            services.AddScoped<IUniteDataService, UniteDataService>();
            services.AddScoped<ISupplierDataService, SupplierDataService>();
            services.AddScoped<IFamilyDataService, FamilyDataService>();
            services.AddScoped<IDossierDataService, DossierDataService>();
            services.AddScoped<IUserDataService, UserDataService>();
            services.AddScoped<IResourcesDataService, ResourcesDataService>();
            services.AddScoped<IWorksiteDataService, WorksiteDataService>();
            services.AddScoped<IDocumentGedDataService, DocumentGedDataService>();
            services.AddScoped<IDeliveryOrderDataService, DeliveryOrderDataService>();
            // The REST client is scoped like the data services, so data services resolved in the
            // same scope that depend on it share one client instance.
            services.AddScoped<IRestClientService, RestClientService>();
            services.AddScoped<IInputLaborDataService, InputLaborDataService>();
            services.AddScoped<IInputEquipmentDataService, InputEquipmentDataService>();
            services.AddScoped<IEmployeeDataService, EmployeeDataService>();
            services.AddScoped<IEquipmentDataService, EquipmentDataService>();
            services.AddScoped<IInputRubricDataService, InputRubricDataService>();
            services.AddScoped<IActivityService, ActivityService>();
            services.AddScoped<IDepotDataService, DepotDataService>();
            services.AddScoped<IRapportJournalierChantierDataService, RapportJournalierChantierDataService>();

            return services;
        }

        /// <summary>
        /// These are transient, so each resolve builds a new view model and two pages never share
        /// view model state. Their scoped dependencies are still shared within a scope.
        /// </summary>
        public static IServiceCollection ConfigureViewModel(this IServiceCollection services)
        {
            services.AddTransient<PopupInputHourViewModel>();
            services.AddTransient<PopupSelectEmployeeViewModel>();
            services.AddTransient<PopupSelectEquipmentViewModel>();

            services.AddTransient<InputLaborViewModel>();
            services.AddTransient<InputEquipmentViewModel>();

            services.AddTransient<PopupSelectUniteViewModel>();
            services.AddTransient<PopupSelectResourcesViewModel>();

            services.AddTransient<CreateLineDeliveryOrderViewModel>();
            services.AddTransient<ModifyLineDeliveryOrderViewModel>();
            services.AddTransient<CreateDeliveryOrderViewModel>();

            services.AddTransient<PopupConfigureServerViewModel>();

            services.AddTransient<PopupSelectFamilleViewModel>();
            services.AddTransient<PopupSelectSupplierViewModel>();
            services.AddTransient<PopupSelectEntityViewModel>();
            services.AddTransient<PopupSelectUserViewModel>();
            services.AddTransient<PopupSelectTacheViewModel>();


            services.AddTransient<SaisieDepenseViewModel>();

            services.AddTransient<DashboardViewModel>();

            services.AddTransient<RapprochementViewModel>();
            services.AddTransient<GEDViewModel>();

            services.AddTransient<LoginViewModel>();

            services.AddTransient<ListeTacheViewModel>();

            services.AddTransient<PopupSelectDepotViewModel>();
            services.AddTransient<PopupSelectResourcesDepotViewModel>();

            services.AddTransient<ModifyDeliveryOrderViewModel>();

            services.AddTransient<ChantierTabbedPageViewModel>();

            services.AddTransient<PopupSelectFournisseurForRapprochementViewModel>();

            services.AddTransient<PopupSelectEmployeeKeyViewModel>();
            services.AddTransient<PopupCreateRessourceViewModel>();

            services.AddTransient<InputCommentaireViewModel>();

            return services;
        }

        /// <summary>
        /// These are scoped like the API services, so every rights check made within one scope uses
        /// the same service instance.
        /// </summary>
        public static IServiceCollection ConfigureUserRightsService(this IServiceCollection services)
        {
            services.AddScoped<IDashboardUserRightsService, DashboardUserRightsService>();
            services.AddScoped<ISaisieDepenseUserRightsService, SaisieDepenseUserRightsService>();
            services.AddScoped<IOngletUserRightsService, OngletUserRightsService>();
            
            return services;
        }
    }
}
