namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A new name for a worksite document.
    /// </summary>
    public class DocumentRenameParameters : ParametersBase
    {
        public string Guid { get; set; }
        public string Name { get; set; }

        public DocumentRenameParameters(string guid, string name)
        {
            Guid = guid;
            Name = name;
        }
    }
}
