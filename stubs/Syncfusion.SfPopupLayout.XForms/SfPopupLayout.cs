// Stand-in for Syncfusion's SfPopupLayout and PopupView (Syncfusion.SfPopupLayout.XForms), only as far as the app's one (never opened) user needs.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AnimationMode { None, Zoom, Fade }
    public enum AppearanceMode { OneButton, TwoButton }
    public enum AutoSizeMode { None, Height, Width, Both }

    /// <summary>A ContentView holding a PopupView, which gets its BindingContext.</summary>
    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), null, propertyChanged: (b, o, n) => { if (n is PopupView view) view.Parent = (Element)b; });

        /// <summary>
        /// This stub has no IsOpen, Show or Dismiss, so the PopupView can never be displayed.
        /// Syncfusion's SfPopupLayout opens and closes its PopupView through those members.
        /// </summary>
        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (PopupView != null) SetInheritedBindingContext(PopupView, BindingContext);
        }
    }

    public class PopupView : ContentView
    {
        public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PopupView), null);
        public static readonly BindableProperty DeclineCommandProperty = BindableProperty.Create(nameof(DeclineCommand), typeof(ICommand), typeof(PopupView), null);

        public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
        public ICommand DeclineCommand { get => (ICommand)GetValue(DeclineCommandProperty); set => SetValue(DeclineCommandProperty, value); }
        public bool ShowCloseButton { get; set; } = true;
        public AnimationMode AnimationMode { get; set; }
        public AppearanceMode AppearanceMode { get; set; }
        public string AcceptButtonText { get; set; }
        public string DeclineButtonText { get; set; }
        public AutoSizeMode AutoSizeMode { get; set; }
        public PopupStyle PopupStyle { get; set; }
        /// <summary>
        /// HeaderTemplate and ContentTemplate are only stored. This stub never creates a view from
        /// them, while Syncfusion's popup builds its header and body from them when shown.
        /// </summary>
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate ContentTemplate { get; set; }
    }

    public class PopupStyle : Element
    {
        public static readonly BindableProperty AcceptButtonTextColorProperty = BindableProperty.Create(nameof(AcceptButtonTextColor), typeof(Color), typeof(PopupStyle), Color.Default);
        public static readonly BindableProperty DeclineButtonTextColorProperty = BindableProperty.Create(nameof(DeclineButtonTextColor), typeof(Color), typeof(PopupStyle), Color.Default);

        public Color AcceptButtonTextColor { get => (Color)GetValue(AcceptButtonTextColorProperty); set => SetValue(AcceptButtonTextColorProperty, value); }
        public Color DeclineButtonTextColor { get => (Color)GetValue(DeclineButtonTextColorProperty); set => SetValue(DeclineButtonTextColorProperty, value); }
    }
}
