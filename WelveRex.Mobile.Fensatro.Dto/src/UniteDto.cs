namespace WelveRex.Mobile.Fensatro.Dto
{
    /// <summary>
    /// Unit of measure, with the number of decimals its quantities take.
    /// </summary>
    public class UniteDto : ObjectDto
    {
        public int Decimale { get; set; }
    }
}
