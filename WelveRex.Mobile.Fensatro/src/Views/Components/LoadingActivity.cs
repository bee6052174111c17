/*
 * Draws a spinner and a message, centred over a 40% black veil, meant to cover a page while work
 * runs.
 */
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// A full-page busy overlay: a spinner and the message of the work under way.
    /// </summary>
    public class LoadingActivity : ContentView
    {
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(nameof(Message), typeof(string), typeof(LoadingActivity), string.Empty);

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public LoadingActivity()
        {
            var message = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White };
            // The label binds to this view itself, so it follows Message whatever BindingContext
            // the overlay inherits.
            message.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Children = { new ActivityIndicator { IsRunning = true, Color = Color.White }, message }
            };
        }
    }
}
