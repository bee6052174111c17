namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// The line to add to the week, and its dossier.
    /// </summary>
    public class AddPointageModel<T>
    {
        public string dossier { get; set; }
        public T oWebLigneToAdd { get; set; }
    }
}
