// Stand-in for Syncfusion's SfTextInputLayout (Syncfusion.Core.XForms), written from the app's callers.
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ViewPosition { Inside, Outside }

    /// <summary>A hint label over the InputView (with an optional LeadingView beside it) and, when HasError, the ErrorText.</summary>
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null, propertyChanged: Update);
        public static readonly BindableProperty LeadingViewProperty = BindableProperty.Create(nameof(LeadingView), typeof(View), typeof(SfTextInputLayout), null, propertyChanged: Update);
        /// <summary>
        /// LeadingViewPosition is stored but never read, so the LeadingView always sits in the same
        /// row just before the InputView. In Syncfusion this property puts that view inside or
        /// outside the input's container.
        /// </summary>
        public static readonly BindableProperty LeadingViewPositionProperty = BindableProperty.Create(nameof(LeadingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);
        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: Update);
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: Update);
        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false, propertyChanged: Update);
        public static readonly BindableProperty ContainerBackgroundColorProperty = BindableProperty.Create(nameof(ContainerBackgroundColor), typeof(Color), typeof(SfTextInputLayout), Color.Default, propertyChanged: Update);

        /// <summary>
        /// In this stub the hint is a fixed label above the input, whereas Syncfusion's hint floats
        /// up from the field.
        /// </summary>
        private readonly Label hint = new Label { FontSize = 12 };
        private readonly Label error = new Label { FontSize = 12, TextColor = Color.Red, IsVisible = false };
        private readonly StackLayout input = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };

        public SfTextInputLayout()
        {
            Content = new StackLayout { Spacing = 0, Children = { hint, input, error } };
        }

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public View LeadingView { get => (View)GetValue(LeadingViewProperty); set => SetValue(LeadingViewProperty, value); }
        public ViewPosition LeadingViewPosition { get => (ViewPosition)GetValue(LeadingViewPositionProperty); set => SetValue(LeadingViewPositionProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }

        private static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (SfTextInputLayout)bindable;
            layout.hint.Text = layout.Hint;
            layout.error.Text = layout.ErrorText;
            layout.error.IsVisible = layout.HasError;
            layout.input.BackgroundColor = layout.ContainerBackgroundColor;
            var views = new[] { layout.LeadingView, layout.InputView }.Where(v => v != null).ToList();
            if (layout.input.Children.SequenceEqual(views)) return;
            layout.input.Children.Clear();
            foreach (var view in views) layout.input.Children.Add(view);
        }
    }
}
