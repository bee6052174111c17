/*
 * Decides from a user's right codes whether each dashboard entry screen may be opened. For the
 * Depense, ML and MO screens, access is granted when creation is 1, modification is 1 or 2, or
 * deletion is 1; any other value denies it. GED access needs AutorisationGED to be exactly 1. A
 * null user throws on the first property read.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights
{
    public class DashboardUserRightsService : IDashboardUserRightsService
    {
        /// <summary>
        /// For example, creation 0, modification 2 and deletion 0 grant access through the
        /// modification test, while all three at 0 return false. The ML and MO checks below follow
        /// the same pattern.
        /// </summary>
        public bool CanAccessSaisieDepense(IUtilisateurDto utilisateur)
        {
            if ((utilisateur.CreationCSaisieDepense is 1) ||
                (utilisateur.ModificationCSaisieDepense is 1) ||
                (utilisateur.ModificationCSaisieDepense is 2) ||
                (utilisateur.SuppressionCSaisieDepense is 1))
            {
                return true;
            }

            return false;
        }
        public bool CanAccessSaisieML(IUtilisateurDto utilisateur)
        {
            if ((utilisateur.CreationCSaisieML is 1) ||
                (utilisateur.ModificationCSaisieML is 1) ||
                (utilisateur.ModificationCSaisieML is 2) ||
                (utilisateur.SuppressionCSaisieML is 1))
            {
                return true;
            }

            return false;
        }
        public bool CanAccessSaisieMO(IUtilisateurDto utilisateur)
        {
            if ((utilisateur.CreationCSaisieMO is 1) ||
                (utilisateur.ModificationCSaisieMO is 1) ||
                (utilisateur.ModificationCSaisieMO is 2) ||
                (utilisateur.SuppressionCSaisieMO is 1))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// GED is checked on its own field only, so it does not depend on any of the three screen
        /// rights above.
        /// </summary>
        public bool CanAccessGED(IUtilisateurDto utilisateur)
        {
            if ((utilisateur.AutorisationGED is 1))
            {
                return true;
            }

            return false;
        }
    }
}
