/*
 * Exposes four access flags for the worksite's tabbed page. Each one is computed on read by the
 * injected rights service from the user currently held in GlobaleContext.
 */
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;

namespace WelveRex.Mobile.Fensatro.ViewModels.ChantierTabbedPage
{
    /// <summary>
    /// Which tabs of the worksite the connected user may open.
    /// </summary>
    public class ChantierTabbedPageViewModel : BaseViewModel
    {
        private readonly IOngletUserRightsService ongletUserRightsService;

        public ChantierTabbedPageViewModel(IOngletUserRightsService ongletUserRightsService)
        {
            this.ongletUserRightsService = ongletUserRightsService;
        }

        /// <summary>
        /// Each read asks the service again with the user connected at that moment. No change is
        /// notified, so a bound view sees another user's rights only when it reads the property
        /// again.
        /// </summary>
        public bool CanAccessSaisieMO => ongletUserRightsService.CanAccessSaisieMO(GlobaleContext.UserConnected);

        public bool CanAccessSaisieML => ongletUserRightsService.CanAccessSaisieML(GlobaleContext.UserConnected);

        public bool CanAccessSaisieDepense => ongletUserRightsService.CanAccessSaisieDepense(GlobaleContext.UserConnected);

        public bool CanAccessGED => ongletUserRightsService.CanAccessGED(GlobaleContext.UserConnected);
    }
}
