using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces
{
    /// <summary>
    /// Same checks as the dashboard rights, applied to tabs.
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
