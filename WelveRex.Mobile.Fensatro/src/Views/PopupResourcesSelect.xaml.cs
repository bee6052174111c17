/*
 * Lets the user pick a resource from a tabbed list and closes the popup with that choice as its
 * result. The view model comes from the service provider and is also the binding context, so the
 * handlers and the XAML share its state. Budget and site tabs list resources directly. The other
 * tabs list keys, which are first resolved through the view model. Each tab change starts the
 * matching cached load in the background.
 */
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System.Linq;
using Syncfusion.XForms.TabView;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupResourcesSelect : AwaitableRgPopup
    {
        private readonly PopupSelectResourcesViewModel viewModel;
        
        public PopupResourcesSelect()
        {
            InitializeComponent();

            // The same instance is kept in the field so the handlers can read CurrentTab,
            // EmplacementBudget and Ressource from it.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectResourcesViewModel>();

            // Tapping outside does not dismiss the popup, so it only closes after a selection is
            // resolved.
            CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(string.IsNullOrEmpty(viewModel.EmplacementBudget))
            {
                // With no budget location the header count drops to 3 and the budget tab is
                // hidden.
                tabView.VisibleHeaderCount = 3;
                budgetListTab.IsVisible = false;
            }

            // The load runs through Task.Run without being awaited, so the popup shows before its
            // data arrives.
            Task.Run(() => viewModel.LoadResourcesBaseCommand.Execute(LoadType.UseCache));
        }

        private async void OnElementTapped(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            { 
                if(viewModel.CurrentTab == TabSelected.Budget || viewModel.CurrentTab == TabSelected.Chantier)
                {
                    var item = e.AddedItems.FirstOrDefault() as RessourceDto;

                    SetResultPopup(item);

                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    // Tabs other than Budget and Chantier hold KeyDto items, which must be turned
                    // into a resource before returning.
                    var key = e.AddedItems.FirstOrDefault() as KeyDto;

                    if (viewModel.CurrentTab == TabSelected.BBase)
                        await viewModel.LoadRessourceBBase(key);
                    else
                        await viewModel.LoadRessourceBU(key);

                    // If the lookup leaves Ressource null, the popup stays open.
                    if (viewModel.Ressource != null)
                    {
                        SetResultPopup(viewModel.Ressource);

                        await PopupNavigation.Instance.PopAsync();
                    }
                }
            }
        }

        void TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The match is on the tab's name, so renaming a tab in XAML silently stops its load.
            // "Détails" loads the budget list.
            switch (e.Name)
            {
                case "Base":
                    Task.Run(() => viewModel.LoadResourcesBaseCommand.Execute(LoadType.UseCache));
                    break;
                case "Détails":
                    Task.Run(() => viewModel.LoadResourcesBudgetCommand.Execute(LoadType.UseCache));
                    break;
                case "Chantier":
                    Task.Run(() => viewModel.LoadResourcesSiteCommand.Execute(LoadType.UseCache));
                    break;

                case "Ma bibliothèque":
                    Task.Run(() => viewModel.LoadResourcesLibraryCommand.Execute(LoadType.UseCache));
                    break;
            }
        }
    }
}
