using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Controls
{
    /// <summary>
    /// An entry drawn without its underline by the platform renderer; the border around it comes
    /// from the page.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
