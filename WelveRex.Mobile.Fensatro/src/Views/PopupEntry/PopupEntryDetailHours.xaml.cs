/*
 * Popup page whose view model comes either from the XAML binding context or from an IWebJour, and
 * which reports the view model's TargetDay as its result when it disappears.
 */
using Rg.Plugins.Popup.Extensions;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.PopupEntry
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEntryDetailHours : AwaitableRgPopup
    {

        private readonly PopupEntryDetailHoursViewModel bindingContext;
        public PopupEntryDetailHours()
        {
            InitializeComponent();

            bindingContext = BindingContext as PopupEntryDetailHoursViewModel;
        }

        public PopupEntryDetailHours(IWebJour webJour) : this()
        {
            // This runs after the chained parameterless constructor, so it replaces any view model
            // set in XAML.
            bindingContext = new PopupEntryDetailHoursViewModel(webJour);
            BindingContext = bindingContext;
        }



        protected override void OnDisappearing()
        {
            // The result is set before the base OnDisappearing runs.
            SetResultPopup(bindingContext.TargetDay);
            base.OnDisappearing();
        }
    }
}
