namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// Copies one day (0 = Monday) of a line onto the same day of the worksite's other lines.
    /// </summary>
    public class CopyPointageModel<T>
    {
        public string dossier { get; set; }
        public T webLigneOrigin { get; set; }
        public short day { get; set; }
    }
}
