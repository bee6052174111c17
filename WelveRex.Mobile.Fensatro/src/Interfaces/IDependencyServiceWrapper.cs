namespace WelveRex.Mobile.Fensatro.Interfaces
{
    /// <summary>
    /// Wrap d'un conteneur d'injection de dépendance
    /// </summary>
    public interface IDependencyServiceWrapper
    {
        /// <summary>
        /// Resolves a registered instance of reference type T from the wrapped dependency
        /// container.
        /// </summary>
        T Get<T>() where T : class;
    }
}
