/*
 * Lets the user pick one item from a list in a popup. The constructor binds the view to a view
 * model taken from the service provider. Each time the popup appears, the view model loads its
 * data from the cache. The first newly selected item is passed to SetResultPopup, and then the
 * popup closes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDepotSelect : AwaitableRgPopup
    {
        readonly PopupSelectDepotViewModel viewModel;

        public PopupDepotSelect()
        {
            this.InitializeComponent();

            // The view model is stored in a field and also used as the binding context, so
            // commands run from code act on the data the view shows.
            this.BindingContext = this.viewModel = Dependencies.ServiceProvider.GetService<PopupSelectDepotViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The command runs off the UI thread, so OnAppearing returns without waiting for the
            // load to finish.
            Task.Run(() =>
            {
                this.viewModel.LoadCommand.Execute(LoadType.UseCache);
            });
        }

        private async void CollectionSelectionChanged(object sender, ItemSelectionChangedEventArgs eventArgs)
        {
            if (eventArgs.AddedItems != null)
            {
                // An empty list or an item that is not a WebKey gives null, and that null is
                // passed on to SetResultPopup.
                var selectedItem = eventArgs.AddedItems.FirstOrDefault() as WebKey;
                this.SetResultPopup(selectedItem);
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
