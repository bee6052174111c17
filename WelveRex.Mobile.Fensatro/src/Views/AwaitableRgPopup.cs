using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views
{
    /// <summary>
    /// A popup whose caller awaits its result: PageClosedTask ends with the value given to
    /// SetResultPopup, or with null once the popup has closed without one.
    /// </summary>
    public class AwaitableRgPopup : PopupPage
    {
        private readonly TaskCompletionSource<object> pageClosed = new TaskCompletionSource<object>();

        public Task<object> PageClosedTask => pageClosed.Task;

        protected void SetResultPopup(object result)
        {
            pageClosed.TrySetResult(result);
        }

        /// <summary>
        /// The null result waits for the UI thread's next turn, so that a result set in an
        /// override of OnDisappearing after this call still counts.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Device.BeginInvokeOnMainThread(() => pageClosed.TrySetResult(null));
        }

        protected async void BtnBack_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
