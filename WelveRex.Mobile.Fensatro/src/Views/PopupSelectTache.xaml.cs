/*
 * Shows a popup listing tasks in a tree, loaded from the server through a view model obtained from
 * the service provider, with a search box that filters the list. Selecting an item whose class is
 * "Ouvrage" sets it as the popup result and closes the popup; any other class shows an alert
 * instead.
 */
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.TreeView;
using System.Linq;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelectTache : AwaitableRgPopup
    {
        /// <summary>
        /// Same instance as BindingContext, kept typed so the handlers call view model methods
        /// without casting.
        /// </summary>
        private readonly PopupSelectTacheViewModel bindingContext;

        public PopupSelectTache()
        {
            InitializeComponent();

            BindingContext = bindingContext = Dependencies.ServiceProvider.GetService<PopupSelectTacheViewModel>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reloads from the server each time the popup appears.
            await this.bindingContext.LoadListeTache(LoadType.LoadFromServer);
        }

        private async void OnItemSelect(object sender, ItemSelectionChangedEventArgs e)
        {
            var item = e.AddedItems.FirstOrDefault() as IWebTache;
            if (item != null)
            {
                // Exact, case-sensitive match; any other class leaves the popup open.
                if (item.Classe == "Ouvrage")
                {
                    // The result is set before the page is popped.
                    SetResultPopup(item);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    var message = $"Impossible de sélectionner un {item.Classe.ToLower()} pour un emplacement budget";
                    await DisplayAlert("Attention", message, "OK");
                }
            }
        }

        private async void ForceRefreshData(object sender, System.EventArgs e)
        {
            await this.bindingContext.LoadListeTache(LoadType.LoadFromServer);
            // Re-applies the current search text after reloading, so the refreshed list stays
            // filtered.
            await this.bindingContext.FilterListeTache(searchBox.Text);
        }

        private async void OpenSearchBox(object sender, System.EventArgs e)
        {
            await this.bindingContext.ToggleSearchBar();
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            await this.bindingContext.FilterListeTache(e.NewTextValue);
        }
    }
}
