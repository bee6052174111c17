/*
 * Builds a Xamarin.Forms page from its compiled XAML and binds it to a new
 * PopupSelectRubricViewModel.
 */
using Rg.Plugins.Popup.Pages;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelveRex.Mobile.Fensatro.Controls;

namespace WelveRex.Mobile.Fensatro.Views
{
    /// <summary>
    /// Popup Saisie rubrique
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInputRubric : ContentPage
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public PopupInputRubric()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent();
            // Each page instance gets its own new view model, so no state carries over between
            // openings.
            base.BindingContext = new PopupSelectRubricViewModel();
        }
    }
}
