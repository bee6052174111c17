namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// Statut de réponse de l'api
    /// </summary>
    public enum ResponseStatus
    {
        /// <summary>
        /// NoAnswerReceived is a separate value from Failed.
        /// </summary>
        Ok = 0,
        Failed = 1,
        NoAnswerReceived = 2,
        Other = 3,
    }
}
