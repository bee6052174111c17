/*
 * Backs a screen for filling in one delivery-note line. Each Select method pushes a picker popup,
 * awaits the value it returns on close, and copies that value into Line. SelectResource picks a
 * depot-stock picker or a catalogue picker from the delivery note's type, and passes the supplier
 * code or budget level as a filter. DeliveryOrder must be set before SelectResource runs, since
 * both paths read it. LineCanBeCreated tells the view when the line has enough data to be saved.
 */
using Rg.Plugins.Popup.Contracts;
using System;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using WelveRex.Mobile.Fensatro.Views;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class CreateLineDeliveryOrderViewModel : BaseViewModel
    {
        /// <summary>
        /// Shows every picker, and each push is awaited before that picker's closed task is read.
        /// </summary>
        private readonly IPopupNavigation popupNavigation;
        private readonly ISaisieDepenseUserRightsService saisieDepenseUserRightsService;
        /// <summary>
        /// Starts a fresh line already tied to the current global dossier's code.
        /// </summary>
        private LigneBLDto ligne = new LigneBLDto { Dossier = GlobaleContext.Dossier.Code };
        private BonLivraisonDto deliveryOrder;
        public LigneBLDto Line
        {
            get { return ligne; }
            // Notifications fire only when the whole line object is replaced. Fields filled in by
            // the Select methods below change the existing object and raise nothing here.
            set
            {
                if (Equals(ligne, value))
                    return;

                ligne = value;     
            
                OnPropertyChanged(nameof(LineCanBeCreated));
                OnPropertyChanged(nameof(Line));
            }
        }

        public DeviseDto Devise => GlobaleContext.Dossier.DeviseDefaut;

        public bool SaisieExecutionAuthorized => GlobaleContext.Dossier.PreferenceEtudeExecution;

        public BonLivraisonDto DeliveryOrder
        {
            get
            {
                return deliveryOrder;
            }
            set
            {
                if (Equals(deliveryOrder, value))
                    return;

                deliveryOrder = value;

                OnPropertyChanged(nameof(DeliveryOrder));
            }
        }

        /// <summary>
        /// A line can be saved once it has a code and a family key.
        /// </summary>
        public bool LineCanBeCreated => !string.IsNullOrEmpty(Line?.Code) && Line.ClefFamille != null;

        /// <summary>
        /// Evaluated on each read against the currently connected user.
        /// </summary>
        public bool CanCreateRessource => saisieDepenseUserRightsService.CanCreateRessource(GlobaleContext.UserConnected);

        public CreateLineDeliveryOrderViewModel(IPopupNavigation popupNavigation, ISaisieDepenseUserRightsService saisieDepenseUserRightsService)
        {
            this.popupNavigation = popupNavigation;
            this.saisieDepenseUserRightsService = saisieDepenseUserRightsService;
        }

        /// <summary>
        /// Opens the resource picker that fits the delivery note and, if a resource with a code
        /// comes back, fills the line from it.
        /// </summary>
        public async Task SelectResource()
        {
            var canOpenPopup = true;
            AwaitableRgPopup popup;
            // Stock notes browse a depot whose code is the note's supplier code.
            if(IsTypeStock(DeliveryOrder))
            {
                popup = new PopupResourcesDepotSelect();
                var content = popup.BindingContext as PopupSelectResourcesDepotViewModel;

                // If the popup's binding context is not the expected view model, no filter is set
                // and the popup still opens.
                if(content != null)
                {
                    if(string.IsNullOrEmpty(DeliveryOrder.CodeFournisseur))
                    {
                        canOpenPopup = false;
                    }
                    else
                    {
                        content.CodeDepot = DeliveryOrder.CodeFournisseur;
                    }
                }
            }
            else
            {
                popup = new PopupResourcesSelect();

                var content = popup.BindingContext as PopupSelectResourcesViewModel;

                if (content != null)
                {
                    // The line's own budget level wins. The note's level is used only when the
                    // line has none, and no filter is set if both are empty.
                    if (!string.IsNullOrEmpty(Line.NiveauSd))
                    {
                        content.EmplacementBudget = Line.NiveauSd;
                    }
                    else if(!string.IsNullOrEmpty(DeliveryOrder.NiveauSd))
                    {
                        content.EmplacementBudget = DeliveryOrder.NiveauSd;
                    }
                }
            }           

            // canOpenPopup stays true on the catalogue path, so only a stock note without a supplier
            // code reaches the alert.
            if(canOpenPopup)
            { 
                await popupNavigation.PushAsync(popup);

                // A cancelled pick, or a resource with an empty code, leaves the line unchanged.
                var result = await popup.PageClosedTask as RessourceDto;
                if (!string.IsNullOrEmpty(result?.Code))
                {
                    Line.Code = result.Code;
                    Line.Description = result.Description;
                    Line.ClefFamille = result.CodeFamille;
                    // A resource with no sale price gives a unit price of 0.
                    Line.PrixU = result.PrixVente.GetValueOrDefault();
                    Line.Quantite = result.Quantite;
                    Line.Unite = result.Unite;
                }
            }
            else
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Erreur", "Un code dépot est nécessaire afin de parcourir ses ressources", "OK");
            }
        }

        /// <summary>
        /// Replaces the line's family key only when a family comes back and its code differs from
        /// the current one.
        /// </summary>
        public async Task SelectFamily()
        {
            var popupFamille = new PopupListFamille();
            await popupNavigation.PushAsync(popupFamille);

            var result = await popupFamille?.PageClosedTask as KeyDto;

            if (result != null && result.Code != Line.ClefFamille)
            {
                Line.ClefFamille = result.Code;
            }          
        }

        /// <summary>
        /// Stores the chosen task's budget location, with a fixed prefix, as the line's budget
        /// level, which SelectResource later uses to filter the catalogue. Nothing is stored when
        /// the returned task has an empty code.
        /// </summary>
        public async Task SelectEmplacementBudget()
        {
            var popupEmplacementBudget = new PopupSelectTache();
            await popupNavigation.PushAsync(popupEmplacementBudget);

            if(popupEmplacementBudget != null && popupEmplacementBudget.PageClosedTask != null)
            {
                var result = await popupEmplacementBudget?.PageClosedTask as Interfaces.IWebTache;

                if (result != null && result.Code != "")
                {
                    Line.NiveauSd = "C$$-" + result.EmplacementBudget;
                }
            }
        }

        /// <summary>
        /// Sets the line's unit only when the picker returns one.
        /// </summary>
        public async Task SelectUnite()
        {
            var popupUnite = new PopupUniteSelect();
            await popupNavigation.PushAsync(popupUnite);

            var result = await popupUnite.PageClosedTask as UniteDto;

            if (result != null)
            {
                Line.Unite = result;
            }
        }

        /// <summary>
        /// Lets the user create a new resource and fills the line from it like SelectResource,
        /// except that the quantity is left as it was.
        /// </summary>
        public async Task CreateRessource()
        {
            var popupRessource = new PopupCreateRessource();
            await popupNavigation.PushAsync(popupRessource);

            var result = await popupRessource.PageClosedTask as RessourceDto;

            if (result != null)
            {
                if (!string.IsNullOrEmpty(result?.Code))
                {
                    Line.Code = result.Code;
                    Line.Description = result.Description;
                    Line.ClefFamille = result.CodeFamille;
                    Line.PrixU = result.PrixVente.GetValueOrDefault();
                    Line.Unite = result.Unite;
                }
            }
        }

        /// <summary>
        /// Delivery-note types 2, 3 and 4 count as stock notes; any other type uses the catalogue
        /// picker.
        /// </summary>
        private bool IsTypeStock(BonLivraisonDto deliveryOrder)
        {
            return deliveryOrder.TypeDeBon == 2 || DeliveryOrder.TypeDeBon == 3 || DeliveryOrder.TypeDeBon == 4;
        }
    }
}
