/*
 * A Xamarin.Forms list cell whose content is declared in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Template.TreeListTache
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeListTemplateTacheTitre : ViewCell
    {
        public TreeListTemplateTacheTitre()
        {
            // Builds the cell's XAML-declared content; without this call the cell has no view.
            InitializeComponent();
        }
    }
}
