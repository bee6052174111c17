using System.ComponentModel;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.Views.Components
{
    /// <summary>
    /// A page that tells the user the last error of its view model.
    /// </summary>
    public class FensatroContentPage : ContentPage
    {
        private BaseViewModel viewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (viewModel != null)
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            viewModel = BindingContext as BaseViewModel;
            if (viewModel != null)
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BaseViewModel.LastException) && viewModel.LastException is System.Exception exception)
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("Erreur", exception.Message, "OK"));
        }
    }
}
