namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Employee; NatureMO tells a company employee (0) from a temporary worker.
    /// </summary>
    public class SalarieDto : ObjectDto
    {
        public int NatureMO { get; set; }
    }
}
