using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Exceptions;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;
using WelveRex.Mobile.Fensatro.Tools;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// An existing order, loaded by its code: the same edits as a new one with its type and
    /// supplier locked, plus its state; the user's rights say whether it may be changed and set
    /// to state 2.
    /// </summary>
    public class ModifyDeliveryOrderViewModel : CreateDeliveryOrderViewModel
    {
        private readonly IDeliveryOrderDataService deliveryOrderDataService;
        private readonly ISaisieDepenseUserRightsService saisieDepenseUserRightsService;

        public ModifyDeliveryOrderViewModel(
            IDeliveryOrderDataService deliveryOrderDataService,
            ISaisieDepenseUserRightsService saisieDepenseUserRightsService,
            Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation)
            : base(deliveryOrderDataService, saisieDepenseUserRightsService, popupNavigation)
        {
            this.deliveryOrderDataService = deliveryOrderDataService;
            this.saisieDepenseUserRightsService = saisieDepenseUserRightsService;
            HeaderText = "Modification de bon";
            FournisseurModifiable = false;
            TypeModifiable = false;

            // The state the order had on the server and the user's rights on it are read each time
            // an order is loaded or saved.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(DeliveryOrder))
                    return;
                EtatOrigine = DeliveryOrder.Etat;
                saisieDepenseUserRightsService.SetCanBeUpdated(DeliveryOrder, GlobaleContext.UserConnected);
                OnPropertyChanged(nameof(SelectedEtat));
            };
        }

        public string CodeBon { get; set; }

        public int EtatOrigine { get; private set; }

        public bool EtatCanBeValidated => saisieDepenseUserRightsService.GetEtatCanBeValidated(DeliveryOrder, GlobaleContext.UserConnected);

        public List<string> Etats => OutilBonLivraison.GetDicEtatValueDeliveryOrder().Keys.ToList();

        public string SelectedEtat
        {
            get => OutilBonLivraison.GetDicEtatValueDeliveryOrder().FirstOrDefault(pair => pair.Value == DeliveryOrder.Etat).Key;
            set
            {
                if (value == null || string.Equals(SelectedEtat, value, StringComparison.Ordinal))
                    return;

                DeliveryOrder.Etat = OutilBonLivraison.GetDicEtatValueDeliveryOrder()[value];
                OnPropertyChanged(nameof(SelectedEtat));
            }
        }

        /// <summary>
        /// Returns true only when the server accepts the order, whose saved copy then replaces it;
        /// a refusal is shown to the user.
        /// </summary>
        [LoadingIndicator("Envoi du bon vers le serveur...")]
        public async Task<bool> UpdateBonAsync()
        {
            try
            {
                QueryAnswer<BonLivraisonUpdateModel> result = await deliveryOrderDataService.UpdateDeliveryOrderAsync(new BonLivraisonUpdateModel { BonLivraison = DeliveryOrder });

                if (result.Status == ResponseStatus.Ok)
                {
                    DeliveryOrder = result.Value.BonLivraison;
                    return true;
                }

                LastException = result.Exception;
                await ShowSimpleMessageAsync("Erreur", result.Exception?.Message);
                return false;
            }
            catch (Exception exception)
            {
                await new GenericApplicativeException(ShowSimpleMessageAsync, exception).HandleErrorAsync();
                return false;
            }
        }
    }
}
