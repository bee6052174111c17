/*
 * Holds the guid of an existing report and its two new comments; each property goes out as one
 * query key, and a null comment is sent as an empty value.
 */
namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// New comments for an existing daily report.
    /// </summary>
    public class RapportJournalierChantierUpdateParameters : ParametersBase
    {
        public string Guid { get; set; }
        public string CommentaireJournal { get; set; }
        public string CommentaireMeteo { get; set; }

        public RapportJournalierChantierUpdateParameters(string guid, string commentaireJournal, string commentaireMeteo)
        {
            Guid = guid;
            CommentaireJournal = commentaireJournal;
            CommentaireMeteo = commentaireMeteo;
        }
    }
}
