/*
 * Labor-input tab code-behind that takes its view model from the service provider, binds to it,
 * and forwards each UI event to it. Opening the tab loads from the server in the background, while
 * tab switches and date picks reload from cache.
 */
using System;
using System.Threading.Tasks;
using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.TabView;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Views.Components;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputLabor
    {
        private readonly InputLaborViewModel viewModel;
        
        public InputLabor()
        {
            InitializeComponent();
            // The same instance is kept in the field so the handlers call it without reading
            // BindingContext back.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<InputLaborViewModel>();
        }
        
        public override void LoadTab()
        {
            // Task.Run leaves the load un-awaited, so base.LoadTab runs before the data arrives
            // and this method never sees the load's exceptions.
            Task.Run(() => viewModel?.LoadInputLaborLineListAsync(LoadType.LoadFromServer));
            
            base.LoadTab();
        }

        private async void TabViewNatureMO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           await viewModel.LoadInputLaborLineListAsync(LoadType.UseCache);
        }
        private async void SwipeGestureEvent(object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            await viewModel.SwipeGestureEvent(e);
        }
        
        private async void ToolbarSearchItem_Clicked(object sender, EventArgs e)
        {
            await viewModel.OpenCloseSearch();
        }
        
        private async void OnButtonOkClick_SfDatePicker(object sender, DateChangedEventArgs e)
        {
            await viewModel.LoadInputLaborLineListAsync(LoadType.UseCache);
        }
        
        private async void OnAddEmployeeClicked(object sender, EventArgs e)
        {
            await viewModel.ShowPopupEmployee();
        }
        
        private void OnToolbarCalendarClicked(object sender, EventArgs e)
        {
            // Only this handler is synchronous, because it just sets a bound flag.
            viewModel.DisplayDatePopup = true;
        }
        
        private async void OnButtonNextWeekClicked(object sender, EventArgs e)
        {
            await viewModel.GoToNextWeek();
        }
        
        private async void OnButtonPreviousWeekClicked(object sender, EventArgs e)
        {
            await viewModel.GoToPreviousWeek();
        }
    }
}
