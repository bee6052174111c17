/*
 * Drives a popup form that creates a delivery order, or edits a given one, through a view model
 * taken from the service provider, which also serves as the binding context. The handlers wire
 * grid taps and swipes, picker changes and buttons to view-model calls. The form's visibility and
 * the supplier/depot hint follow the selected type label. `CanValidate` is recomputed whenever the
 * type or supplier code can change. `isUpdated` is set only after a successful creation and is
 * handed to `SetResultPopup` when the popup disappears, so the awaiting caller learns whether an
 * order was created.
 */
using Rg.Plugins.Popup.Services;
using Syncfusion.SfDataGrid.XForms;
using System;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelveRex.Mobile.Fensatro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateDeliveryOrder : AwaitableRgPopup
    {
        private readonly CreateDeliveryOrderViewModel viewModel;
        /// <summary>
        /// Becomes true only after `CreateBonAsync` succeeds, and is reported as the popup result
        /// on disappearing.
        /// </summary>
        private bool isUpdated;

        public CreateDeliveryOrder(BonLivraisonDto bonLivraison)
        {
            InitializeComponent();
            dataGrid.LeftSwipeTemplate = CreateLeftSwipeTemplate();

            // Assigning the view model before the next checks matters, because they read and write
            // its `DeliveryOrder` and `SelectedType`.
            BindingContext = viewModel = Dependencies.ServiceProvider.GetService<CreateDeliveryOrderViewModel>();

            CloseWhenBackgroundIsClicked = false;

            // With a null argument the view model's own `DeliveryOrder` is kept. With an existing
            // order, supplier and type are locked so they cannot be changed here.
            if (bonLivraison != null)
            {
                viewModel.FournisseurModifiable = false;
                viewModel.TypeModifiable = false;
                viewModel.DeliveryOrder = bonLivraison;
            }

            if (viewModel.DeliveryOrder.TypeDeBon == -1)
            {
                // Pour la création du BL il faut réécupérer le type de BL dans les preferences car il ne se met pas à jour dans le picker sans action utilisateur
                viewModel.SelectedType = Tools.OutilBonLivraison.TypeNumeriqueVersTypeChaineComplet(viewModel.GetTypeBonFromPreferences());
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on each appearance so the button reflects the current type and supplier code.
            UpdateValidateButtonState();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // `isUpdated` is false if the user leaves without a successful validation.
            SetResultPopup(isUpdated);
        }

        private async void DataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            if (e.RowData is LigneBLDto row)
            {
                await viewModel.OpenModifyLigneBL(row);
                // Redraws only the tapped row with the values edited in the line dialog.
                dataGrid.UpdateDataRow(e.RowColumnIndex.RowIndex);
                dataGrid.View.Refresh(); // rafraichi vue pour modification d'ordre des lignes BL
            }
        }

        private async void DataGrid_SwipeEnded(object sender, Syncfusion.SfDataGrid.XForms.SwipeEndedEventArgs e)
        {

            // Only swipes of at least 200 units prompt for deletion. A shorter swipe just falls
            // through to the reset below.
            if (e.SwipeOffset >= 200 && viewModel != null)
            {
                if (await DisplayAlert("Suppression", "Etes-vous sûr(e) de vouloir supprimer cette ligne BL ?", "Oui", "Non"))
                {
                    if (!viewModel.DeleteLine(e.RowData as LigneBLDto))
                    {
                        await DisplayAlert("Erreur", $"Impossible de supprimer la ligne", "OK");
                    }
                }
            }
            // Runs in every case (short swipe, "Non", failed or successful delete), so the row
            // never stays swiped open.
            dataGrid.ResetSwipeOffset();
        }

        private async void OpenSelectSupplier(object sender, EventArgs e)
        {
            if (UseDepot())
            {
                await viewModel.SelectDepot();
            }
            else
            {
                await viewModel.SelectFournisseur();
            }
            // Choosing a supplier or depot may fill `CodeFournisseur`, which changes whether
            // validation is allowed.
            UpdateValidateButtonState();
        }
        private async void OpenSelectEmployee(object sender, EventArgs e)
        {
            await viewModel.SelectEmployee();
        }

        private async void BtnValidate_Clicked(object sender, EventArgs e)
        {
            // Ends any cell still being edited, so its value is taken before the checks and the
            // creation.
            dataGrid.EndEdit();

            // TypeDeBon == -1 si aucun type selectionné dans le picker
            if (viewModel.DeliveryOrder.TypeDeBon == -1 )
            {
                await DisplayAlert("Erreur", "TypeBon de bon invalide", "OK");
                return;
            }
            if (string.IsNullOrEmpty(viewModel.DeliveryOrder.CodeFournisseur))
            {
                await DisplayAlert("Erreur", "Code fournisseur non renseigné", "OK");
                return;
            }

            // On failure the popup stays open with no message here. The order code shown below is
            // read after creation.
            if (await viewModel.CreateBonAsync())
            {
                await DisplayAlert("Information", $"Bon {viewModel.DeliveryOrder.Code} créé avec succès", "OK");
                isUpdated = true;
                await PopupNavigation.Instance.PopAsync();
            }
        }

        private async void OpenLineDetail(object sender, EventArgs e)
        {
            await viewModel.OpenLineDetail();
        }

        private async void SelectEmplacement(object sender, EventArgs e)
        {
            await viewModel.SelectEmplacementBudget();
        }

        private void CellEditEnded(object sender, GridCurrentCellEndEditEventArgs args)
        {
            viewModel.UpdateMontantTotal();
        }

        private async void DeliveryOrderTypeChanged(object sender, EventArgs e)
        {
            StatutTransportConteneur.IsVisible = false;
            InputCodeReceptionneur.IsVisible = false;
            btnCodeReceptionneur.IsVisible = false;
            checkBoxReceptionTotale.IsVisible = false;

            // These comparisons use the exact picker labels, so a renamed label would silently
            // change which fields appear.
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
                if(viewModel.SelectedType == "Réservation stock")
                {
                    StatutTransportConteneur.IsVisible = true;
                }
            }
            else
            {
                InputCodeFournisseur.Hint = "Code fournisseur";
            }

            // Clears the code when the supplier is editable, since the type may now expect a depot
            // instead of a supplier. This also disables validation through the next call.
            if (viewModel.FournisseurModifiable)
            {
                viewModel.DeliveryOrder.CodeFournisseur = string.Empty;
            }
            UpdateValidateButtonState();
        }

        private bool UseDepot()
        {
            // Only the two stock types work with a depot code. Every other type uses a supplier
            // code.
            return viewModel.SelectedType == "Sortie de stock" || viewModel.SelectedType == "Réservation stock";
        }

        private void UpdateValidateButtonState()
        {
            // For example, a type other than -1 with an empty supplier code gives false. Both
            // conditions must hold.
            viewModel.CanValidate = viewModel.DeliveryOrder.TypeDeBon != -1 && !string.IsNullOrEmpty(viewModel.DeliveryOrder.CodeFournisseur);
        }
    }
}
