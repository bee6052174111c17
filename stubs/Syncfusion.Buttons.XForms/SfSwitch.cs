// Stand-in for Syncfusion's SfSwitch (Syncfusion.Buttons.XForms), written from the app's callers.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>An XF Switch whose IsOn (TwoWay) follows IsToggled; a finger flips it by setting IsToggled.</summary>
    public class SfSwitch : Switch
    {
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfSwitch)b).IsToggled = (bool?)n == true);

        public SfSwitch()
        {
            Toggled += (s, e) => IsOn = e.Value;
        }

        public bool? IsOn { get => (bool?)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
    }
}
