// Stand-in for Syncfusion's SfButton (Syncfusion.Buttons.XForms), written from the app's callers.
using System.Runtime.CompilerServices;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>An XF Button (a finger tap is SendClicked()); an SfBorder.CornerRadius set on it rounds it.</summary>
    public class SfButton : Button
    {
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SfBorder.CornerRadiusProperty.PropertyName && IsSet(SfBorder.CornerRadiusProperty))
                CornerRadius = (int)((Thickness)GetValue(SfBorder.CornerRadiusProperty)).Left;
        }
    }
}
