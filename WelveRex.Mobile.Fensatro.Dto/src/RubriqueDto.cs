namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Time-entry rubric; Type says whether its value is a boolean, a decimal, an integer or a text.
    /// </summary>
    public class RubriqueDto : ObjectDto
    {
        public short Type { get; set; }
        public string Libelle { get; set; }
    }
}
