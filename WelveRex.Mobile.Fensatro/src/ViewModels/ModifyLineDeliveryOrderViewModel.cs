using Rg.Plugins.Popup.Contracts;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    /// <summary>
    /// Edits a line of a delivery order in place: the same pickers and checks as a new line; the
    /// unit price of a matched line stays locked when the dossier says so.
    /// </summary>
    public class ModifyLineDeliveryOrderViewModel : CreateLineDeliveryOrderViewModel
    {
        public ModifyLineDeliveryOrderViewModel(IPopupNavigation popupNavigation, ISaisieDepenseUserRightsService saisieDepenseUserRightsService)
            : base(popupNavigation, saisieDepenseUserRightsService)
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Line) || e.PropertyName == nameof(DeliveryOrder))
                    OnPropertyChanged(nameof(ModificationPUAuthorized));
            };
        }

        public bool LineCanBeModified => LineCanBeCreated;

        /// <summary>
        /// A line is matched when it matches another one or others are matched against it.
        /// </summary>
        public bool ModificationPUAuthorized =>
            DeliveryOrder?.CanBeUpdated == true
            && !(GlobaleContext.Dossier.PreferencePrixUBloqueSurLigneBLRapprochee
                 && (!string.IsNullOrEmpty(Line?.GuidLigneARapprocher) || Line?.QuantiteRapprochee > 0));
    }
}
