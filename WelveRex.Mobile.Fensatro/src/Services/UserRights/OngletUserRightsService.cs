/*
 * Decides from a user's right codes whether each tab may be shown, using the same rules as the
 * dashboard rights service. For Depense, ML and MO, creation 1, modification 1 or 2, or deletion 1
 * grants access, and GED needs AutorisationGED equal to 1. The rules are written out again here
 * rather than shared, so a change to one service's values must be copied to the other to keep tabs
 * and dashboard consistent.
 */
using WelveRex.Mobile.Fensatro.Dto.Interfaces;
using WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights
{
    public class OngletUserRightsService : IOngletUserRightsService
    {
        /// <summary>
        /// For example, creation 0, modification 1 and deletion 0 grant access, while modification
        /// 3 with the other two at 0 returns false.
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
        /// Only the exact value 1 grants GED access; 0, 2 or any other value denies it.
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
