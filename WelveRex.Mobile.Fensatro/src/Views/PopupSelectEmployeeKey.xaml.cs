/*
 * Shows a popup that loads employee keys into a list and closes once the user taps one, handing it
 * back as the popup's result. When it appears, the view model's load command runs on a background
 * task with the cache allowed. A tap stores the chosen key in the view model, passes it to
 * SetResultPopup, then pops the popup.
 */
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelectEmployeeKey : AwaitableRgPopup
    {
        private readonly PopupSelectEmployeeKeyViewModel viewModel;

        public PopupSelectEmployeeKey()
        {
            this.InitializeComponent();
            BindingContext = this.viewModel = Dependencies.ServiceProvider.GetService<PopupSelectEmployeeKeyViewModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs the load on a background task without awaiting it, so the popup finishes
            // appearing while data arrives.
            Task.Run(() =>
            {
                this.viewModel.LoadSalarieCommand.Execute(LoadType.UseCache);
            });
        }
        private async void OnElementTapped(object sender, ItemSelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                // Only the first added item is used; anything that is not a KeyDto becomes null.
                var item = e.AddedItems.FirstOrDefault() as KeyDto;

                this.viewModel.Salarie = item;
                // A null selection leaves the popup open and sets no result.
                if (this.viewModel.Salarie != null)
                {
                    this.SetResultPopup(this.viewModel.Salarie);
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
        }
    }
}
