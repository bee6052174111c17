namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Daily worksite report: the journal and weather comments of one day.
    /// </summary>
    public class RapportJournalierChantierDto : ObjectDto
    {
        public string CommentaireJournal { get; set; }
        public string CommentaireMeteo { get; set; }
    }
}
