namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A worksite document by its guid.
    /// </summary>
    public class DocumentDeleteParameters : ParametersBase
    {
        public string Guid { get; set; }

        public DocumentDeleteParameters(string guid)
        {
            Guid = guid;
        }
    }
}
