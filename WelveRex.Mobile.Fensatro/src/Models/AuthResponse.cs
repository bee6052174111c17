/*
 * Carries an authentication reply's token and error text; both start as null.
 */
namespace WelveRex.Mobile.Fensatro.Models
{
    public class AuthResponse
    {
        public string Token { get; set; } = null!;
        public string Error { get; set; } = null!;
    }
}
