/*
 * Code-behind for a tree row cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeViewTemplateDeliveryOrder : ViewCell
    {
        public TreeViewTemplateDeliveryOrder()
        {
            // Builds the compiled XAML layout.
            InitializeComponent();
        }
    }
}
