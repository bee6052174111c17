/*
 * Shows a popup for picking one entity, with a view model from the service provider as its binding
 * context. The list loads when the popup appears, and the first newly selected KeyDto is passed to
 * SetResultPopup before the popup closes.
 */
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEntitySelect : AwaitableRgPopup
    {
        readonly PopupSelectEntityViewModel viewModel;
     
        public PopupEntitySelect()
        {
            InitializeComponent();
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectEntityViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on the thread pool and is not awaited, so OnAppearing returns at once and
            // exceptions from loading are not observed here.
            Task.Run(() => viewModel.LoadEntitiesList(LoadType.UseCache));
        }

        async void CollectionSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Returns null when nothing was added, such as on deselection, or when the item is not
            // a KeyDto; the popup then stays open.
            var itemToSet = e.AddedItems.FirstOrDefault() as KeyDto;
            if (itemToSet != null)
            {
                // Sets the result before popping, so it is in place once the popup is closed.
                SetResultPopup(itemToSet);
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
