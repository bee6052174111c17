/*
 * Code-behind for an equipment-input list view that groups lines by the first character of their
 * Description, deletes a line after a confirmed swipe and reloads the list on pull-to-refresh.
 * Both handlers cast BindingContext to InputEquipmentViewModel, so the view must be bound to that
 * type.
 */
using Syncfusion.DataSource;
using System;
using Syncfusion.ListView.XForms;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputEquipmentTab : ContentView {

        public InputEquipmentTab() {
            InitializeComponent();
            // The list control exists only after InitializeComponent, so grouping is added
            // afterwards.
            InitGroupDescriptor();
        }

        private void InitGroupDescriptor() {
            lvListInputEquipmentLine.DataSource.GroupDescriptors.Add(new GroupDescriptor() {
                PropertyName = "Description",
                KeySelector = (object obj) => {
                    // Keys are single characters, so "Apple" and "apple" land in different groups;
                    // a null or empty Description goes to one shared empty-string group.
                    if (obj is Models.WebLigneSaisieMateriel c && !String.IsNullOrEmpty(c.Description))
                        return c.Description[0];
                    else
                        return "";
                }
            });
        }

        private async void ListView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e) {
            if (e.SwipeOffset >= 100) {
                // Demande de confirmation de suppression de la ligne
                var response = await App.Current.MainPage.DisplayAlert("Suppression", "Etes-vous sûr(e) de vouloir supprimer ce pointage ?", "Oui", "Non");
                if (response)
                    // On supprime la ligne sélectionnée
                    await ((InputEquipmentViewModel)this.BindingContext).DeleteLineAsync(e.ItemData);
            }
            // Runs whether or not the line was deleted, so the row always returns to its unswiped
            // position.
            lvListInputEquipmentLine.ResetSwipe(false);
        }

        private async void RefreshList(object sender, EventArgs e) {
            await ((InputEquipmentViewModel)this.BindingContext).LoadInputEquipmentLineList(LoadType.LoadFromServer);
            // The refresh indicator is cleared only after the load has completed.
            refreshViewList.IsRefreshing = false;
        }

    }
}
