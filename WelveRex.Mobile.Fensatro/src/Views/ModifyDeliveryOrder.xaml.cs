/*
 * Lets the user edit a delivery voucher in a popup whose view model comes from the service
 * provider, with the voucher code set in the constructor. OnAppearing starts a server reload of
 * that voucher. Grid events delete lines or open a line for editing, and type changes show or hide
 * fields. Validation runs local checks before asking the view model to save. The isUpdated flag,
 * set only by a successful save, is handed to SetResultPopup whenever the popup disappears.
 */
using Rg.Plugins.Popup.Services;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    /// <summary>
    /// Classe permettant de modifier un bon de livraison.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModifyDeliveryOrder : AwaitableRgPopup
    {
        readonly ModifyDeliveryOrderViewModel viewModel;
        /// <summary>
        /// Stays false unless BtnValidate_Clicked saves, so closing the popup any other way,
        /// including the error close in UpdateBonFromServer, reports false.
        /// </summary>
        private bool isUpdated;

        public ModifyDeliveryOrder(string codeBonLivraison)
        {
            InitializeComponent();
            // The binding context and the field are the same instance, so changes the handlers
            // make through viewModel reach the bindings.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<ModifyDeliveryOrderViewModel>();
            CloseWhenBackgroundIsClicked = false;

            // A null or empty code leaves CodeBon as the view model holds it, and OnAppearing then
            // skips the server load unless CodeBon is already set.
            if (!string.IsNullOrEmpty(codeBonLivraison))
            {
                viewModel.CodeBon = codeBonLivraison;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The getter is evaluated only for its effect, and the value is discarded.
            _ = viewModel.DeliveryOrder;

            if (!string.IsNullOrEmpty(viewModel.CodeBon))
            {
                // Not awaited, so appearing is not held up; fields show current values until
                // DeliveryOrder is replaced, on the UI thread like the alert and the close.
                _ = UpdateBonFromServer(viewModel.CodeBon);
            }

            // Runs on the voucher present at appearing, before the server answer replaces it.
            SetDatePickerDateLivraisonPreveueTextColor();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The result is reported on every disappearance, whether or not a save happened.
            SetResultPopup(isUpdated);
        }

        private async Task UpdateBonFromServer(string codeBon)
        {
            var query = await viewModel.GetBonFromCode(codeBon);

            // Any status but Ok counts as a failure, and the popup is then closed without
            // loading the voucher.
            if (query.Status != Models.ResponseStatus.Ok)
            {
                await DisplayAlert("Erreur", $"Impossible de récupérer le bon {codeBon}: {query.Exception.Message}", "OK");
                // After the alert the popup is removed while isUpdated is still false.
                await PopupNavigation.Instance.RemovePageAsync(this, true);
            }
            else
            {
                viewModel.DeliveryOrder = query.Value;
            }
        }

        private async void DataGrid_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            // Only swipes of 200 or more ask to delete, so a swipe of 150 just snaps back.
            if (e.SwipeOffset >= 200)
            {
                if (viewModel != null)
                {
                    bool isSuccess = await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => await DisplayAlert("Suppression", "Etes-vous sûr(e) de vouloir supprimer cette ligne BL ?", "Oui", "Non")
                   );

                    if (isSuccess)
                    {
                        // A row that is not a LigneBLDto reaches DeleteLine as null, and a false
                        // return shows an error alert.
                        if (!viewModel.DeleteLine(e.RowData as LigneBLDto))
                        {
                            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                            {
                                await DisplayAlert("Erreur", $"Impossible de supprimer la ligne", "OK");
                            });

                        }
                    }
                }
            }

            // Resetting on every path returns the row to place whether the line was deleted, the
            // deletion was declined or the swipe was short.
            dataGrid.ResetSwipeOffset();
        }

        private async void OpenSelectEmployee(object sender, EventArgs e)
        {
            await viewModel.SelectEmployee();
        }

        async void BtnValidate_Clicked(System.Object sender, System.EventArgs e)
        {
            // Commits any cell still being edited, so the checks and the save see the grid's
            // latest values.
            dataGrid.EndEdit();
            // The checks run in order, and the first failure shows an alert and stops without
            // saving.
            if (viewModel.DeliveryOrder.TypeDeBon == -1)
            {
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                {
                    await DisplayAlert("Erreur", $"Type de bon invalide", "OK");
                });
            }
            else if (string.IsNullOrEmpty(viewModel.DeliveryOrder.CodeFournisseur))
            {
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                {
                    await DisplayAlert("Erreur", $"Code fournisseur non renseigné", "OK");
                });
            }
            else if (!viewModel.EtatCanBeValidated && viewModel.DeliveryOrder.Etat == 2 && viewModel.EtatOrigine != 2)
            {
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                {
                    await DisplayAlert("Erreur", $"Vous avez dépassé votre seuil de validation", "OK");
                });
            }
            else if (await viewModel.UpdateBonAsync())
            {
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                {
                    await DisplayAlert($"Information", $"Bon mis à jour avec succès", "OK");
                });

                // Set before the pop, so the result reported when the popup disappears is true.
                isUpdated = true;

                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }
        }

        private async void OpenLineDetail(object sender, EventArgs e)
        {
            await viewModel.OpenLineDetail();
        }

        private async void DataGrid_GridTapped(object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {
            if (e.RowData is LigneBLDto line)
            {
                await viewModel.OpenModifyLigneBL(line);
                // Redraws the edited row and refreshes the view so changes from the line dialog
                // appear.
                dataGrid.UpdateDataRow(e.RowColumnIndex.RowIndex);
                dataGrid.View.Refresh();
            }
        }

        private async void SelectEmplacement(object sender, EventArgs e)
        {
            await viewModel.SelectEmplacementBudget();
        }

        private void DeliveryOrderTypeChanged(object sender, EventArgs e)
        {
            // Every optional field is hidden first and then re-shown for the chosen type, so
            // nothing from the previous type stays visible. For example, "Sortie de stock" shows
            // the receiver code, its button and the total-reception box, and "Réservation stock"
            // shows the container status.
            StatutTransportConteneur.IsVisible = false;
            InputCodeReceptionneur.IsVisible = false;
            btnCodeReceptionneur.IsVisible = false;
            checkBoxReceptionTotale.IsVisible = false;

            if (viewModel.SelectedType == "Bon de commande")
            {
                DateLivraisonPrevue.IsVisible = true;
            }
            else
            {
                DateLivraisonPrevue.IsVisible = false;

                if (viewModel.SelectedType == "Sortie de stock")
                {
                    InputCodeReceptionneur.IsVisible = true;
                    btnCodeReceptionneur.IsVisible = true;
                    checkBoxReceptionTotale.IsVisible = true;
                }
            }

            if (UseDepot())
            {
                InputCodeFournisseur.Hint = "Code dépot";

                if (viewModel.SelectedType == "Réservation stock")
                {
                    StatutTransportConteneur.IsVisible = true;
                }
            }
            else
            {
                InputCodeFournisseur.Hint = "Code fournisseur";
            }
        }

        private bool UseDepot()
        {
            // These two stock types take a depot code in the supplier field.
            return viewModel.SelectedType == "Sortie de stock" || viewModel.SelectedType == "Réservation stock";
        }

        public void OnDateLivraisonPrevueSelected(object sender, Xamarin.Forms.DateChangedEventArgs args)
        {
            SetDatePickerDateLivraisonPreveueTextColor();
        }

        private void SetDatePickerDateLivraisonPreveueTextColor()
        {
            // A year of 1900 or earlier counts as an unset date, so its text is made transparent.
            // 01/01/1900 is hidden, while 02/03/2024 is shown normally.
            if (viewModel.DeliveryOrder.DateLivraisonPrevue.Year <= 1900)
            {
                DatePickerDateLivraisonPreveue.TextColor = Xamarin.Forms.Color.Transparent;
            }
            else
            {
                DatePickerDateLivraisonPreveue.TextColor = Xamarin.Forms.Color.Default;
            }
        }
    }
}
