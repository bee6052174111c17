/*
 * Drives the dashboard page through a view model resolved from the service provider and set as its
 * binding context. Each time the page appears, saved information is reloaded. A dashboard button
 * sets the chosen worksite on the view model and, only if that returns Ok, pushes a tabbed page
 * opened on the button's tab. The search box filters the displayed worksite list in place against
 * the full source list.
 */
using System;
using System.Linq;
using Syncfusion.XForms.Buttons;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views.Components;
using WelveRex.Mobile.Fensatro.Views.Components.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : FensatroContentPage {

        readonly DashboardViewModel viewModel;

        public Dashboard() {
            InitializeComponent();

            // The same instance is kept in a field, so the handlers use it directly instead of
            // casting BindingContext.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<DashboardViewModel>();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // This runs on every appearance, including on return from a pushed worksite page.
            viewModel.LoadSavedInformations();
        }

        private async void DisconnectClicked(object sender, EventArgs eventArgs) {
            await Navigation.PopToRootAsync();
        }

        private void SearchClicked(object sender, EventArgs eventArgs) {
            viewModel.IsSearchVisible = !viewModel.IsSearchVisible;
        }

        private async void ClickedDashboardButton(object sender, System.EventArgs eventArgs) {
            DashboardButtonParameter param = (sender as SfButton)?.CommandParameter as DashboardButtonParameter;
            // The worksite is set before the tabbed page is built so the tabs see it; a worksite
            // that could not be read opens nothing, and the page shows why.
            if ((await viewModel.SetChantier(param.Chantier)).Status != Models.ResponseStatus.Ok)
                return;
            ChantierTabbedPage tabbed = new ChantierTabbedPage(param.TabValue);
            await Device.InvokeOnMainThreadAsync(() => Navigation.PushAsync(tabbed));
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e) {
            string searchTerm = e.NewTextValue;

            if (string.IsNullOrWhiteSpace(searchTerm)) {
                searchTerm = string.Empty;
            }

            // Both the term and each field are lower-cased with the invariant culture, so matching
            // ignores case: "AB" matches the code "ab12".
            searchTerm = searchTerm.ToLowerInvariant();

            var filteredChantiers = viewModel.SourceWorksites.Where(value => value.Code?.ToLowerInvariant().Contains(searchTerm) == true || value.Description?.ToLowerInvariant().Contains(searchTerm) == true)
                .ToList();
            // A blank or whitespace term restores every worksite, even one whose Code and
            // Description are null and so match nothing in the filter.
            if (string.IsNullOrWhiteSpace(searchTerm))
                filteredChantiers = viewModel.SourceWorksites.ToList();

            // The visible list is edited in place: non-matching worksites are removed and missing
            // matches are appended. Items re-added this way go to the end, so their order can
            // differ from the source list.
            foreach (var value in viewModel.SourceWorksites)
                if (!filteredChantiers.Contains(value))
                    viewModel.ListConstructionSites.Remove(value);
                else if (!viewModel.ListConstructionSites.Contains(value))
                    viewModel.ListConstructionSites.Add(value);
        }
    }
}
