/*
 * Code-behind for a view cell whose layout and bindings come from its compiled XAML, loaded by
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Template.TreeListTache
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeListTemplateTacheOuvrage : ViewCell
    {
        public TreeListTemplateTacheOuvrage()
        {
            InitializeComponent();
        }
    }
}
