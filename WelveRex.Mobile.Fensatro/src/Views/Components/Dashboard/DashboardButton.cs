/*
 * Keeps the button's CommandParameter in step with two bindable properties. Whenever Chantier or
 * TabValue changes, a new DashboardButtonParameter is built from both current values. Setting Icon
 * makes the button's image a glyph of the icon font.
 */
using Syncfusion.XForms.Buttons;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Helpers;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components.Dashboard
{
    /// <summary>
    /// A worksite card's button that opens one tab of the worksite; its CommandParameter carries
    /// the worksite and the tab.
    /// </summary>
    public class DashboardButton : SfButton
    {
        /// <summary>
        /// Each change of Icon builds a new FontImageSource, with the font family and colour read
        /// from the application resources "FontIcons" and "Secondary" at that moment.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(DashboardButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DashboardButton)bindable).ImageSource =
                    new FontImageSource { Glyph = (string)newValue, FontFamily = (string)Application.Current.Resources["FontIcons"], Color = (Color)Application.Current.Resources["Secondary"] });

        /// <summary>
        /// Either change rebuilds the parameter from both values. When Chantier is set first, the
        /// parameter carries tab 0 until TabValue arrives.
        /// </summary>
        public static readonly BindableProperty ChantierProperty =
            BindableProperty.Create(nameof(Chantier), typeof(KeyDto), typeof(DashboardButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DashboardButton)bindable).UpdateParameter());

        public static readonly BindableProperty TabValueProperty =
            BindableProperty.Create(nameof(TabValue), typeof(int), typeof(DashboardButton), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((DashboardButton)bindable).UpdateParameter());

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public KeyDto Chantier
        {
            get => (KeyDto)GetValue(ChantierProperty);
            set => SetValue(ChantierProperty, value);
        }

        public int TabValue
        {
            get => (int)GetValue(TabValueProperty);
            set => SetValue(TabValueProperty, value);
        }

        private void UpdateParameter()
        {
            // A new parameter object is built each time rather than the old one being edited.
            CommandParameter = new DashboardButtonParameter(Chantier, TabValue);
        }
    }
}
