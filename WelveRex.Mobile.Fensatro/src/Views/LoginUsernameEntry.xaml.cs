/*
 * Code-behind for a compiled-XAML content view whose constructor only loads its XAML-declared
 * layout.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelveRex.Mobile.Fensatro.Converters;

namespace WelveRex.Mobile.Fensatro.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginUserNameEntry : ContentView
    {
        public LoginUserNameEntry()
        {
            // Builds the children declared in the paired XAML; until it runs, the view has no
            // content.
            InitializeComponent();
        }
    }
}
