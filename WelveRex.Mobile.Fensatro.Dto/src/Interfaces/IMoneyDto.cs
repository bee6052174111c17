/*
 * An amount held as a double, with its currency as a short.
 */
namespace WelveRex.Mobile.Fensatro.Dto.Interfaces
{
    public interface IMoneyDto
    {
        double Value { get; set; }
        short Devise { get; set; }
    }
}
