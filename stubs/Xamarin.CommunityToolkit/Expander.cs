// Stands in for the toolkit's Expander: a header that, when tapped, shows or hides the content below it.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Unlike the toolkit's Expander, which toggles when its header is really tapped and can
    /// animate, this stub attaches no gesture and no animation; TapHeader stands in for the tap.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
                propertyChanged: (b, o, n) => ((Expander)b).Replace((View)o, (View)n, 0));

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
                propertyChanged: (b, o, n) => ((Expander)b).Replace((View)o, (View)n, -1));

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Expander)b).UpdateContentVisibility());

        public Expander()
        {
            Spacing = 0;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>Whether the content is shown; false at first.</summary>
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>A finger tapping the header: shows the content, or hides it when shown.</summary>
        public void TapHeader()
        {
            IsExpanded = !IsExpanded;
        }

        void Replace(View oldView, View newView, int index)
        {
            if (oldView != null)
                Children.Remove(oldView);
            if (newView == null)
                return;
            if (index == 0)
                Children.Insert(0, newView);
            else
                Children.Add(newView);
            UpdateContentVisibility();
        }

        void UpdateContentVisibility()
        {
            if (Content != null)
                Content.IsVisible = IsExpanded;
        }
    }
}
