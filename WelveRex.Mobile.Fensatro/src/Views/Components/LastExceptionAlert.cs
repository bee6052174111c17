using System.ComponentModel;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// Tells the user the last error of the view model that a page or a tab is bound to.
    /// </summary>
    internal sealed class LastExceptionAlert
    {
        private BaseViewModel viewModel;

        public void Watch(object bindingContext)
        {
            if (viewModel != null)
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            viewModel = bindingContext as BaseViewModel;
            if (viewModel != null)
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BaseViewModel.LastException) && viewModel.LastException is System.Exception exception)
                Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert("Erreur", exception.Message, "OK"));
        }
    }
}
