/*
 * Checks TokenStorage's expiry and regeneration rules on signed tokens whose end is a number of
 * minutes from now, and on null, empty or malformed strings.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using WelveRex.Mobile.Fensatro.Services.Communication;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    public class TokenStorageTests
    {
        static string TokenEndingIn(TimeSpan fromNow)
        {
            DateTime end = DateTime.UtcNow.Add(fromNow);
            // The token is valid for two hours, ending at end.
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken("test", "test", null, end.AddHours(-2), end));
        }

        [Theory]
        [InlineData(null, true, false)]
        [InlineData("", true, false)]
        [InlineData("not a token", true, false)]
        [InlineData(60, false, false)]
        [InlineData(2, false, true)]
        [InlineData(-1, true, true)]
        public void ExpiryAndRegenerationFollowTheTokenEnd(object token, bool expired, bool regenerate)
        {
            string jwt = token is int minutes ? TokenEndingIn(TimeSpan.FromMinutes(minutes)) : (string)token;

            Assert.Equal(expired, TokenStorage.IsTokenExpired(jwt));
            Assert.Equal(regenerate, TokenStorage.NeedsRegeneration(jwt));
        }
    }
}
