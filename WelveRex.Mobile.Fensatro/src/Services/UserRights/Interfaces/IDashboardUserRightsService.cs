using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services.UserRights.Interfaces
{
    /// <summary>
    /// Rights that decide which entry points the dashboard shows to a user.
    /// Dashboard access checks from a user's rights. Each method returns true when that screen may
    /// be opened.
    /// </summary>
    public interface IDashboardUserRightsService
    {
        bool CanAccessSaisieDepense(IUtilisateurDto utilisateur);
        bool CanAccessSaisieML(IUtilisateurDto utilisateur);
        bool CanAccessSaisieMO(IUtilisateurDto utilisateur);
        bool CanAccessGED(IUtilisateurDto utilisateur);
    }
}
