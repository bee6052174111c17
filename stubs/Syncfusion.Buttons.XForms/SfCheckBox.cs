// Stand-in for Syncfusion's SfCheckBox (Syncfusion.Buttons.XForms), written from the app's callers.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// A Button whose tap (SendClicked(), the finger's gesture) toggles IsChecked (TwoWay; null is the
    /// indeterminate state of a parent in a recursive tree). The text shows a box glyph before Text.
    /// </summary>
    public class SfCheckBox : Button
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfCheckBox)b).ShowText());
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(SfCheckBox), LineBreakMode.WordWrap);
        public static new readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox), null, propertyChanged: (b, o, n) => ((SfCheckBox)b).ShowText());

        public SfCheckBox()
        {
            Clicked += (s, e) => IsChecked = IsChecked != true;
            ShowText();
        }

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public new string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }

        private void ShowText() => base.Text = (IsChecked == true ? "\u2611 " : IsChecked == null ? "\u25a3 " : "\u2610 ") + Text;
    }
}
