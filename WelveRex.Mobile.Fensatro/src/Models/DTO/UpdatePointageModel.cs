namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// The line to save with its new values, and its dossier.
    /// </summary>
    public class UpdatePointageModel<T>
    {
        public string dossier { get; set; }
        public T oWebLigneToUpdate { get; set; }
    }
}
