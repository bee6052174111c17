/*
 * A Xamarin.Forms view that shows labor lines in a Syncfusion list grouped by the first letter of
 * their description. The constructor builds the view, adds the grouping and then keeps the view
 * model. Swiping an item far enough asks for confirmation and deletes it through the view model.
 * Pull-to-refresh reloads the list from the server and then stops the refresh indicator.
 */
using System;
using WelveRex.Mobile.Fensatro.ViewModels;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Enum;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource.Helper;
using Syncfusion.DataSource;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputLaborTab : ContentView
    {
        private readonly InputLaborViewModel _bindingContext;
        public InputLaborTab()
        {
            InitializeComponent();
            InitGroupDescriptor();
            // This runs after InitializeComponent, so a context set by the XAML is picked up. It
            // is null if the context is not an InputLaborViewModel.
            _bindingContext = BindingContext as InputLaborViewModel;
        }

        private void InitGroupDescriptor()
        {
            lvListInputLaborLine.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "Description",
                KeySelector = (object obj) =>
                {
                    // For example, the description "Pose" goes to group 'P'. Other objects, and
                    // items with a null or empty description, share the "" group.
                    var item = obj as WebLigneSaisieSalarie;
                    if (item != null && !string.IsNullOrEmpty(item.Description))
                        return item.Description[0];

                    return "";
                }
            });
        }

        private async void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            // Only a swipe offset of 100 or more asks about deletion. Shorter swipes just snap
            // back.
            if(e.SwipeOffset >= 100)
            {
                var answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Suppression", "Etes-vous sûr(e) de vouloir supprimer ce pointage ?", "Oui", "Non");

                if (answer)
                    await (BindingContext as InputLaborViewModel).DeleteLineAsync(e.ItemData);
            }

            // This runs on every path, including a declined deletion, so no item stays swiped
            // open.
            lvListInputLaborLine.ResetSwipe(false);
        }

        private async void RefreshList(object sender, EventArgs e)
        {
            await (this.BindingContext as InputLaborViewModel).LoadInputLaborLineListAsync(LoadType.LoadFromServer);
            refreshViewList.IsRefreshing = false;
        }
    }
}
