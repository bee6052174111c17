/*
 * Copies each new HeaderGlyph into the tab's Title, so the tab header's text is the glyph string.
 */
using Syncfusion.XForms.TabView;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// A tab whose header shows a glyph of the icon font.
    /// </summary>
    public class SfTabItemHeaderIcon : SfTabItem
    {
        /// <summary>
        /// The copy runs only on a change, so Title is left as it is until HeaderGlyph is first
        /// given a value.
        /// </summary>
        public static readonly BindableProperty HeaderGlyphProperty =
            BindableProperty.Create(nameof(HeaderGlyph), typeof(string), typeof(SfTabItemHeaderIcon), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTabItemHeaderIcon)bindable).Title = (string)newValue);

        public string HeaderGlyph
        {
            get => (string)GetValue(HeaderGlyphProperty);
            set => SetValue(HeaderGlyphProperty, value);
        }
    }
}
