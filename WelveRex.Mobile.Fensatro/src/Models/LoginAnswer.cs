namespace WelveRex.Mobile.Fensatro.Models
{
    public class LoginAnswer : ILoginAnswer
    {
        /// <summary>
        /// L'un des codes d'état de la connexion au serveur
        /// </summary>
        public ConnectionStatus Status { get; set; } = ConnectionStatus.Failed;

        /// <summary>
        /// En cas de réponse argumentée de l'API, contient la raison du refus ou de l'échec.
        /// Peut être vide si succès
        /// </summary>
        public string Error { get; set; } = string.Empty;

    }
}
