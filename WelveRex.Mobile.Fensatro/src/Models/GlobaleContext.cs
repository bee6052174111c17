using WelveRex.Mobile.Fensatro.Dto;

namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// Who is connected, to which dossier, and the worksite opened from the dashboard.
    /// </summary>
    public static class GlobaleContext
    {
        public static UtilisateurDto UserConnected { get; set; }

        public static DossierDto Dossier { get; set; }

        public static ChantierDto WorkSite { get; set; }
    }
}
