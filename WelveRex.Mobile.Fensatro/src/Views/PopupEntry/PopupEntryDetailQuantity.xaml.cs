/*
 * Popup for entering a detail quantity: when it disappears, its view model's TargetDay is passed
 * to SetResultPopup as the popup's result.
 */
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.PopupEntry
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEntryDetailQuantity : AwaitableRgPopup
    {
        private readonly PopupEntryDetailQuantityViewModel bindingContext;

        public PopupEntryDetailQuantity()
        {
            InitializeComponent();
            bindingContext = base.BindingContext as PopupEntryDetailQuantityViewModel;
        }

        public PopupEntryDetailQuantity(IWebJour webJour) : this()
        {
            // The chained parameterless constructor runs first, so this replaces any view model
            // XAML assigned, keeping the field and BindingContext the same object.
            bindingContext = new PopupEntryDetailQuantityViewModel(webJour);
            base.BindingContext = bindingContext;
        }

        protected override void OnDisappearing()
        {
            SetResultPopup(bindingContext.TargetDay);
            base.OnDisappearing();
        }
    }
}
