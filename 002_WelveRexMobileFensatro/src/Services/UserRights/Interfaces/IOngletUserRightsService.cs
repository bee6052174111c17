using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces
{
    /// <summary>
    /// Tab access checks from a user's rights, matching the dashboard checks method for method.
    /// </summary>
    public interface IOngletUserRightsService
    {
        bool CanAccessSaisieDepense(IUtilisateurDto utilisateur);
        bool CanAccessSaisieML(IUtilisateurDto utilisateur);
        bool CanAccessSaisieMO(IUtilisateurDto utilisateur);
        bool CanAccessGED(IUtilisateurDto utilisateur);
    }
}
