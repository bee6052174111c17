namespace WelveRex.Mobile.Fensatro.Models
{
    /// <summary>
    /// An amount in a currency, as the web service sends the cost of a day.
    /// </summary>
    public class WebMoney
    {
        public double Value { get; set; }
        public short Devise { get; set; }
    }
}
