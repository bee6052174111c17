/*
 * Code-behind for a list of delivery-note headers with filter buttons and swipe actions. The
 * constructor takes its view model from the service provider, and loading the tab fills the list
 * from the cache. Filter presses change flags on the view model, restyle the buttons, then
 * re-filter the list. Swipe items act on the row they are bound to: one sends a mail, the other
 * deletes after the user confirms.
 */
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Converters.Fensatro;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;
using System;

namespace WelveRex.Mobile.Fensatro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaisieDepense : FensatroContentView
	{
		#region ViewModel
		/// <summary>
		/// Casts BindingContext on every read, so setting BindingContext to another type makes this
		/// throw InvalidCastException.
		/// </summary>
		public SaisieDepenseViewModel ViewModel
		{
			get
			{
				return (SaisieDepenseViewModel)BindingContext;
			}
		}
		#endregion

		public SaisieDepense()
		{
			// Set before InitializeComponent so the XAML bindings resolve against the view model
			// as soon as they are built.
			BindingContext = Dependencies.ServiceProvider.GetService<SaisieDepenseViewModel>();
			InitializeComponent();
		}

		public override void LoadTab()
		{
			// Reads the cached list, so the tab shows at once; a pull reads the server.
			_ = ViewModel.LoadDeliveryOrders(LoadType.UseCache);
			base.LoadTab();
		}

		#region Button Click
		/// <summary>
		/// Type and advanced filter buttons share one handler, so the handler tells buttons apart
		/// by sender; a second press on the chosen type shows every type again.
		/// </summary>
		private void OnFilterButtonClicked(object sender, EventArgs e)
		{
			if (!(sender is SfButton sfButton))
				return;

			if (sfButton == FiltreIsTotalementRapproche)
				ViewModel.FiltreEnAttenteReception = !ViewModel.FiltreEnAttenteReception;
			else if (sfButton == FiltreDateLivraison)
				ViewModel.TriDateLivraison = !ViewModel.TriDateLivraison;
			else
			{
				var type = sfButton.Text;
				// Example: with TypeFilter "BL", pressing BL sets it to null, while pressing FA
				// sets it to "FA".
				ViewModel.TypeFilter = ViewModel.TypeFilter == type ? null : type;
			}

			// The active filters are shown in bold.
			foreach (SfButton button in new[] { BC, BL, FA, SS, RS, DA, DP })
				button.FontAttributes = button.Text == ViewModel.TypeFilter ? FontAttributes.Bold : FontAttributes.None;
			FiltreIsTotalementRapproche.FontAttributes = ViewModel.FiltreEnAttenteReception ? FontAttributes.Bold : FontAttributes.None;
			FiltreDateLivraison.FontAttributes = ViewModel.TriDateLivraison ? FontAttributes.Bold : FontAttributes.None;
			// Runs after every flag is updated, so the filtering sees the new values.
			ViewModel.ApplyFilters();
		}
		#endregion

		private async void SwipeMailInvoked(object sender, EventArgs e)
		{
			if ((sender as SwipeItem)?.BindingContext is BonLivraisonEnteteDto bonLivraison)
				await ViewModel.SendMail(bonLivraison);
		}

		private async void SwipeDeleteInvoked(object sender, EventArgs e)
		{
			// The && short-circuits, so the alert only appears for a bound row, and the delete
			// runs only when the user taps "Oui".
			if ((sender as SwipeItem)?.BindingContext is BonLivraisonEnteteDto bonLivraison
				&& await Application.Current.MainPage.DisplayAlert("Suppression", "Etes-vous sûr(e) de vouloir supprimer ce bon ?", "Oui", "Non"))
				await ViewModel.Delete(bonLivraison);
		}
	}
}
