namespace WelveRex.Mobile.Fensatro.Enum
{
    /// <summary>
    /// Type de chargement de données
    /// </summary>
    public enum LoadType
    {
        /// <summary>
        /// Lets callers accept locally stored data rather than querying the server every time.
        /// </summary>
        UseCache,
        LoadFromServer
    }
}
