/*
 * Equipment-entry tab view that takes its view model from the service provider and uses it as the
 * binding context. Tab changes, swipes, the search toolbar item and the calendar toolbar item are
 * all passed to that view model. The input equipment line list is fetched from the server when the
 * tab loads, and reloaded from the cache when the inner tab selection changes.
 */
using System.Threading.Tasks;
using Syncfusion.XForms.TabView;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InputEquipment : FensatroContentView
	{
		readonly InputEquipmentViewModel viewModel;
		
		public InputEquipment()
		{
			InitializeComponent();
			// One assignment sets both the field and the binding context, so the handlers and the
			// bindings use the same view model instance.
			BindingContext = viewModel = Dependencies.ServiceProvider.GetService<InputEquipmentViewModel>();
		}

		/// <summary>
		/// Évènement de changement d'onglet.
		/// </summary>
		/// <param name="sender">Source ayant levée l'évènement.</param>
		/// <param name="e">Évènement.</param>
		async private void TabViewNatureML_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
		{
			// Uses the cache rather than the server, so switching tabs does not fetch the list
			// again.
			await viewModel.LoadInputEquipmentLineList(LoadType.UseCache);
		}

		/// <summary>
		/// Évènement de swipe gesture sur la page.
		/// </summary>
		/// <param name="sender">Source de l'évènement.</param>
		/// <param name="e">Évènement.</param>
		async private void SwipeGestureEvent(object sender, SwipedEventArgs e)
		{
			await viewModel.SwipeGestureEvent(e);
		}

        public override void LoadTab()
        {
            // Not awaited: the server load runs on a background task and base.LoadTab proceeds at
            // once; if viewModel is null, nothing is loaded.
            Task.Run(() => viewModel?.LoadInputEquipmentLineList(LoadType.LoadFromServer));

            base.LoadTab();
        }

		private async void ToolbarSearchItem_Clicked(object sender, System.EventArgs e)
		{
			await viewModel.ToggleSearchBar();
		}

		private void OnToolbarCalendarClicked(object sender, System.EventArgs e)
		{
			viewModel.DisplayDatePopup = true;
		}
	}
}
