/*
 * Builds a site page whose tab view shows only the tabs the view model grants, and loads a tab's
 * content only when that tab is shown. The constructor sets the starting tab, shows the current
 * work site code, resolves the view model from the service provider, then reveals and counts the
 * permitted tabs. When the start index is 0 the constructor loads that tab directly; otherwise
 * loading is left to the selection-change handler.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.ViewModels.ChantierTabbedPage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TabView;
using WelveRex.Mobile.Fensatro.Views.Components;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChantierTabbedPage : ContentPage
    {
        private readonly ChantierTabbedPageViewModel viewModel;

        /// <summary>
        /// Opens the page on the first tab.
        /// </summary>
        public ChantierTabbedPage() : this(0) { }

        public ChantierTabbedPage(int index)
        {
            InitializeComponent();

            mainTabView.SelectedIndex = index;

            ChantierName.Text = GlobaleContext.WorkSite.Code;
            // The view model must be set before UpdateTabCount runs, because that method does
            // nothing while it is null.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<ChantierTabbedPageViewModel>();

            UpdateTabCount();

            if (mainTabView.SelectedIndex == 0)
            {
                (mainTabView.Items[mainTabView.SelectedIndex].Content as FensatroContentView).LoadTab();
            }
        }

        /// <summary>
        /// Each tab it reveals adds one to the header count. For example, MO and expense access
        /// without ML or GED reveals the MO, comment, expense and reconciliation tabs, giving four
        /// headers.
        /// </summary>
        private void UpdateTabCount()
        {
            var tabCount = 0;

            if (viewModel != null)
            {
                if (viewModel.CanAccessSaisieMO)
                {
                    tabCount++;
                    this.SaisieMO.IsVisible = true;
                }

                if (viewModel.CanAccessSaisieML)
                {
                    tabCount++;
                    this.SaisieML.IsVisible = true;
                }

                // The comment tab is shown when either entry tab is granted.
                if (viewModel.CanAccessSaisieMO || viewModel.CanAccessSaisieML)
                {
                    tabCount++;
                    this.SaisieCommentaire.IsVisible = true;
                }

                // Expense access reveals two tabs, so it adds two to the count.
                if (viewModel.CanAccessSaisieDepense)
                {
                    tabCount++;
                    this.SaisieDepense.IsVisible = true;

                    tabCount++;
                    this.SaisieDepenseRappro.IsVisible = true;
                }

                if (viewModel.CanAccessGED)
                {
                    tabCount++;
                    this.SaisieGED.IsVisible = true;
                }

                mainTabView.VisibleHeaderCount = tabCount;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The navigation bar is hidden on Android only.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }

        private void mainTabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            if (sender != null)
            {
                if (sender is SfTabView tabView)
                {
                    // Only items that are header-icon tabs holding a FensatroContentView get
                    // loaded; any other item is ignored.
                    if (tabView.Items[e.Index] is SfTabItemHeaderIcon tabItemHeaderIcon)
                    {
                        if (tabItemHeaderIcon.Content is FensatroContentView fensatroContentView)
                        {
                            fensatroContentView.LoadTab();
                        }
                    }
                }
            }
        }
    }
}
