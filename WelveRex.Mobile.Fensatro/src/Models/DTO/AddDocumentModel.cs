namespace WelveRex.Mobile.Fensatro.Models.DTO
{
    /// <summary>
    /// A file to add to a worksite's documents.
    /// </summary>
    public class AddDocumentModel
    {
        public string strCodeDossier { get; set; }
        public string strCodeChantier { get; set; }
        public string strFileName { get; set; }
        public byte[] fileData { get; set; }
    }
}
