/*
 * Code-behind for a reusable content view whose controls are declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextInputWithButton : ContentView
    {
        public TextInputWithButton()
        {
            // Loads the XAML-declared children, which must happen before any named element is
            // used.
            InitializeComponent();
        }
    }
}
