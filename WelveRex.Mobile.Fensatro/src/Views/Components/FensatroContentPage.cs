using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// A page that tells the user the last error of its view model.
    /// </summary>
    public class FensatroContentPage : ContentPage
    {
        private readonly LastExceptionAlert lastExceptionAlert = new LastExceptionAlert();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            lastExceptionAlert.Watch(BindingContext);
        }
    }
}
