/*
 * Bundles the four values of a new daily report; ToDictionary sends each as a query key named
 * after its property, so renaming a property renames the key the web service receives.
 */
namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// A new daily report of a worksite for a date (yyyy/MM/dd).
    /// </summary>
    public class RapportJournalierChantierCreateParameters : ParametersBase
    {
        public string CodeChantier { get; set; }
        /// <summary>
        /// Kept as text and passed on as given, so the caller must format the date as yyyy/MM/dd;
        /// nothing here checks it.
        /// </summary>
        public string Date { get; set; }
        public string CommentaireJournal { get; set; }
        public string CommentaireMeteo { get; set; }

        public RapportJournalierChantierCreateParameters(string codeChantier, string date, string commentaireJournal, string commentaireMeteo)
        {
            CodeChantier = codeChantier;
            Date = date;
            CommentaireJournal = commentaireJournal;
            CommentaireMeteo = commentaireMeteo;
        }
    }
}
