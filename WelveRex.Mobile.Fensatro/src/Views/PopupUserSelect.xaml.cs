/*
 * Shows a popup list for picking a user, backed by a view model taken from the service provider.
 * Appearing starts a server load off the UI thread, search text filters through the view model,
 * and tapping an item sets the popup's result and closes it.
 */
using Rg.Plugins.Popup.Services;

using Syncfusion.ListView.XForms;

using System;
using System.Linq;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupUserSelect : AwaitableRgPopup
    {
        private readonly PopupSelectUserViewModel viewModel;
        public PopupUserSelect()
        {
            InitializeComponent();

            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectUserViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The null-conditional skips loading when the service provider returned no view model.
            Task.Run(() => viewModel?.LoadCommand.Execute(LoadType.LoadFromServer));
        }

        private async void OnUserTapped(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                // The result is null when the list is empty or the first added item is not a
                // KeyDto.
                var key = e.AddedItems.FirstOrDefault() as KeyDto;

                SetResultPopup(key);

                await PopupNavigation.Instance.PopAsync();
            }
        }

        private async void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = sender as SearchBar;

            // Filtering runs off the UI thread.
            await Task.Run(() => viewModel.FilterUser(searchBar.Text));

        }
    }
}
