/*
 * Backs a resource dictionary whose XAML is compiled at build time and kept whole by the linker.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class Styles : ResourceDictionary
    {       
        public Styles()
        {
            
            // Loads the XAML-defined resources; without this call the dictionary stays empty.
            InitializeComponent();

        }
    }
}
