using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces
{
    /// <summary>
    /// Same checks as the dashboard rights, applied to tabs.
    /// </summary>
    public interface IOngletUserRightsService
    {
        bool CanAccessSaisieDepense(IUtilisateurDto utilisateur);

        bool CanAccessSaisieMO(IUtilisateurDto utilisateur);

        bool CanAccessSaisieML(IUtilisateurDto utilisateur);

        bool CanAccessGED(IUtilisateurDto utilisateur);
    }
}
