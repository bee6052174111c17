/*
 * Code-behind for an equipment selection page: the constructor wires the validate button, search
 * toolbar item and pull-to-refresh handlers, groups the list by the first character of each item's
 * code, and takes its view model from the service provider. Showing the page loads the list with
 * the cache option, pulling to refresh reloads it from the server, and validating pops the page.
 */
using System;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Dto;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEquipmentSelect : ContentPage
    {
        private readonly PopupSelectEquipmentViewModel viewModel;
        public PopupEquipmentSelect()
        {
            InitializeComponent();
            this.InitSorting();

            btnValidate.Clicked += OnValidation;
            ToolbarSearch.Clicked += ToolbarSearch_Clicked;
            refreshViewEquipments.Refreshing += RefreshViewEquipments_Refreshing;

            this.BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectEquipmentViewModel>();
        }

        private void InitSorting()
        {
            /* Setting the grouping action */
            lvListEquipments.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "Code",
                KeySelector = obj =>
                {
                    var keyDto = obj as KeyDto;
                    // Items that are not KeyDto, or whose Code is null or empty, share one group
                    // keyed by an empty string; otherwise the key is the code's first character,
                    // so "PMP-01" groups under 'P'.
                    if (keyDto != null && !string.IsNullOrEmpty(keyDto.Code))
                    {
                        return keyDto.Code[0];
                    }

                    return string.Empty;
                }
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including returning to this page, and uses the cache
            // option.
            await viewModel.LoadEquipmentList(LoadType.UseCache);
        }

        private async void RefreshViewEquipments_Refreshing(object sender, EventArgs e)
        {
            await viewModel.LoadEquipmentList(LoadType.LoadFromServer);
        }

        private async void ToolbarSearch_Clicked(object sender, EventArgs e)
        {
            await viewModel.OpenCloseSearch();
        }

        /// <summary>
        /// LANCEMENT DE LA SELECTION DES KEYS ON RETOURNE A L'ACTION PRECEDENTE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnValidation(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
