namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// Interface de réponse de connexion a l'api
    /// </summary>
    public interface ILoginAnswer
    {
        /// <summary>
        /// Statut de la connexion
        /// </summary>
        ConnectionStatus Status { get; set; }
        /// <summary>
        /// Erreur rencontrée
        /// </summary>
        string Error { get; set; }
    }
}
