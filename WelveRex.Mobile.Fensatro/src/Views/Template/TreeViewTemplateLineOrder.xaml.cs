/*
 * Code-behind for a tree row cell laid out entirely by its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeViewTemplateLineOrder : ViewCell
    {
        public TreeViewTemplateLineOrder()
        {
            // Creates the cell's compiled XAML content.
            InitializeComponent();
        }
    }
}
