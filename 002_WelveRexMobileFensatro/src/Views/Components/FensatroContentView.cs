using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// A tab of the worksite page; the page calls LoadTab when the tab is shown.
    /// </summary>
    public class FensatroContentView : ContentView
    {
        public virtual void LoadTab()
        {
        }
    }
}
