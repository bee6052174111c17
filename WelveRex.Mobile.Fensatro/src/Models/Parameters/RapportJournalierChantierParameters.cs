namespace WelveRex.Mobile.Fensatro.Models.Parameters
{
    /// <summary>
    /// The daily report of a worksite for a date (yyyy/MM/dd).
    /// </summary>
    public class RapportJournalierChantierParameters : ParametersBase
    {
        public string CodeChantier { get; set; }
        public string Date { get; set; }

        public RapportJournalierChantierParameters(string codeChantier, string date)
        {
            CodeChantier = codeChantier;
            Date = date;
        }
    }
}
