using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// A tab of the worksite page, which tells the user the last error of its view model; the
    /// page calls LoadTab when the tab is shown.
    /// </summary>
    public class FensatroContentView : ContentView
    {
        private readonly LastExceptionAlert lastExceptionAlert = new LastExceptionAlert();

        public virtual void LoadTab()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            lastExceptionAlert.Watch(BindingContext);
        }
    }
}
