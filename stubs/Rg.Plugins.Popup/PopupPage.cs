// Stands in for Rg.Plugins.Popup.Pages.PopupPage: a page shown above the app by PopupNavigation.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasKeyboardOffsetProperty =
            BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage), null);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        public ScaleAnimation Animation
        {
            get => (ScaleAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// A finger tapping the dimmed background around the popup: when
        /// CloseWhenBackgroundIsClicked is true the popup is removed from the stack (it then gets
        /// Disappearing); otherwise nothing happens.
        /// </summary>
        public Task SendBackgroundClick()
        {
            if (CloseWhenBackgroundIsClicked && PopupNavigation.Instance.PopupStack.Contains(this))
                return PopupNavigation.Instance.RemovePageAsync(this);
            return Task.CompletedTask;
        }
    }
}
