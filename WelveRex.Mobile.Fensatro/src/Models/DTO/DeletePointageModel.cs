namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// The line to delete, and its dossier.
    /// </summary>
    public class DeletePointageModel<T>
    {
        public string dossier { get; set; }
        public T oWebLigneToDelete { get; set; }
    }
}
