/*
 * Popup that lets the user pick a supplier: a view model from the service provider feeds its list,
 * loading starts on each appearance, and the first selected item becomes the popup's result before
 * it closes.
 */
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using WelveRex.Mobile.Fensatro.Dto;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSupplierSelect : AwaitableRgPopup
    {
        private readonly PopupSelectSupplierViewModel viewModel;

        public PopupSupplierSelect()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectSupplierViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load runs on a thread-pool task that is not awaited, so OnAppearing returns
            // without waiting for it.
            Task.Run(() => { viewModel.LoadCommand.Execute(LoadType.UseCache); });
        }

        private async void CollectionSelectionChanged(object sender, ItemSelectionChangedEventArgs eventArgs)
        {
            if (eventArgs.AddedItems != null)
            {
                // An empty selection or an item that is not a KeyDto gives null, which is still
                // set as the result before the popup closes.
                var elt = eventArgs.AddedItems.FirstOrDefault() as KeyDto;

                SetResultPopup(elt);
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
