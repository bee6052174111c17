namespace WelveRex.Mobile.Fensatro.Views
{
    using System.Linq;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Services;
    using Syncfusion.ListView.XForms;
    using WelveRex.Mobile.Fensatro.Dto;
    using WelveRex.Mobile.Fensatro.Enum;
    using WelveRex.Mobile.Fensatro.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupListFamille : AwaitableRgPopup
    {
        private readonly PopupSelectFamilleViewModel viewModel;

        public PopupListFamille()
        {
            this.InitializeComponent();

            this.BindingContext = this.viewModel = Dependencies.ServiceProvider.GetService<PopupSelectFamilleViewModel>();
        }

        /// <inheritdoc cref="AwaitableRgPopup.OnAppearing"/>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs the cache load on a thread-pool thread so appearing isn't held up by it.
            Task.Run(() =>
            {
                this.viewModel.RefreshListCommand.Execute(LoadType.UseCache);
            });
        }

        private async void OnElementTapped(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                var famille = e.AddedItems.FirstOrDefault() as KeyDto;

                // The result is set before popping so it is in place when the popup closes. famille is
                // null if AddedItems is empty or the first item isn't a KeyDto.
                SetResultPopup(famille);
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}
