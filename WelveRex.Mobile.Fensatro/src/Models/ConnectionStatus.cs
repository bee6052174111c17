namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// Statut de connexion a l'api
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// The numeric values are explicit, so reordering members keeps their meaning.
        /// </summary>
        Ok = 0,
        Failed = 1,
        CantReachServer = 2,
    }
}
