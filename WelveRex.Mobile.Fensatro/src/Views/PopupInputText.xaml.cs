/*
 * Builds the popup's XAML-declared controls, then binds them to a new PopupInputTextViewModel.
 */
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    public partial class PopupInputText
    {
        public PopupInputText()
        {
            InitializeComponent();

            // Each popup instance creates its own view model, so separate popups share no state.
            BindingContext = new PopupInputTextViewModel();
        }
    }
}
