/*
 * Shell host that loads its compiled XAML and registers MainPage as a route, so Shell navigation
 * can push it by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainAppFlyoutShell : Shell
    {
        public MainAppFlyoutShell()
        {
            InitializeComponent();
            Routing.RegisterRoute(nameof(MainPage), typeof(MainPage));
        }
    }
}
