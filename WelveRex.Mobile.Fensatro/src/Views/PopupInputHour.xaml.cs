/*
 * Hosts an hour-entry page whose view model comes from the service provider and also serves as its
 * binding context. The parameterized constructor seeds that view model with day, line, usage and
 * nature values. Appearing reloads rubrics and activities from the server, and disappearing saves.
 */
using System;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInputHour : ContentPage
    {
        private readonly PopupInputHourViewModel viewModel;

        public PopupInputHour()
        {
            InitializeComponent();
            // The parameterized constructor chains here through this() and then writes to
            // viewModel, so it must be assigned first.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupInputHourViewModel>();
        }

        public PopupInputHour(short nUsage, short targetDay, short natureMo, WebLigneSaisie targetLine) : this()
        {
            viewModel.TargetDayInt = targetDay;
            viewModel.TargetLineInput = targetLine;
            viewModel.Utilisation = nUsage;
            viewModel.NatureMO = natureMo;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Rubrics load fully before activities start, because each call is awaited in turn.
            await viewModel.LoadListRubriques(LoadType.LoadFromServer);
            await viewModel.LoadListActivite(LoadType.LoadFromServer);
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Saving runs each time the page leaves view, not only on final close.
            await viewModel.SaveRubricActivity();
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await viewModel.OpenCloseSearchBar();
        }
    }
}
