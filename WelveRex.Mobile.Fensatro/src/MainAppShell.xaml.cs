/*
 * Application Shell whose content is declared in its paired XAML markup.
 */
using WelveRex.Mobile.Fensatro.Views;

using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro
{
    public partial class MainAppShell : Shell
    {
        public MainAppShell()
        {
            // Loads the XAML; elements named in it are usable only after this call.
            InitializeComponent();
        }
    }
}
