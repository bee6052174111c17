/*
 * Shows a list of employees, grouped by the first letter of each description, and closes when the
 * validate button is pressed. The view model comes from the service provider and is both the
 * binding context and the target of every handler. It loads cached data each time the page
 * appears, reloads from the server on pull-to-refresh, and opens or closes search from the
 * toolbar.
 */
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupEmployeeSelect : ContentPage
    {
        private readonly PopupSelectEmployeeViewModel viewModel;

        public PopupEmployeeSelect()
        {
            InitializeComponent();
            InitSorting();
            btnValidate.Clicked += OnValidation;

            ToolbarSearch.Clicked += ToolbarSearch_Clicked;
            refreshViewEmployees.Refreshing += RefreshViewEmployees_Refreshing;

            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<PopupSelectEmployeeViewModel>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await viewModel.LoadEmployeeList(LoadType.UseCache);
        }

        private void InitSorting()
        {
            lvListEmployees.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
            {
                PropertyName = "Description",
                KeySelector = ((obj) =>
                    {
                        var keyDto = obj as KeyDto;
                        if (keyDto != null && !string.IsNullOrEmpty(keyDto.Description))
                        {
                            // Groups by first character, so "Martin" goes under 'M'; non-KeyDto
                            // items or empty descriptions share the "" group.
                            return keyDto.Description[0];
                        }
                        return "";
                    })
            });
        }

        private async void RefreshViewEmployees_Refreshing(object sender, System.EventArgs e)
        {
            await viewModel.LoadEmployeeList(LoadType.LoadFromServer);
        }

        private async void ToolbarSearch_Clicked(object sender, System.EventArgs e)
        {
            await viewModel.OpenCloseSearch();
        }

        private async void OnValidation(object sender, System.EventArgs e)
        {
            // Pops the main page's navigation stack; nothing here reads the selection.
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
