using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Xamarin.Essentials;

namespace WelveRex.Mobile.Fensatro.Services.Communication
{
    public static class TokenStorage
    {
        /// <summary>
        /// All three methods share the "oauth_token" key in SecureStorage.
        /// </summary>
        public static async Task SaveTokenAsync(string token)
        {
            await SecureStorage.SetAsync("oauth_token", token);
        }

        public static async Task EmptyTokenAsync()
        {
            // Stores an empty string rather than removing the key; ReadValidTo treats it as no
            // token, so it counts as expired and is never renewed.
            await SecureStorage.SetAsync("oauth_token", String.Empty);
        }

        public static async Task<String> GetTokenAsync()
        {
            return await SecureStorage.GetAsync("oauth_token");
        }

        /// <summary>
        /// A token this close to its end is renewed before the next call.
        /// </summary>
        public static readonly TimeSpan RegenerationMargin = TimeSpan.FromMinutes(5);

        /// <summary>
        /// True for no token, an unreadable one, or one whose end has passed.
        /// </summary>
        public static bool IsTokenExpired(string token)
        {
            DateTime? validTo = ReadValidTo(token);
            return validTo == null || validTo <= DateTime.UtcNow;
        }

        /// <summary>
        /// False for no token, since the user, dossier and version calls run before login; true
        /// when the token ends within the margin or has ended.
        /// </summary>
        public static bool NeedsRegeneration(string token)
        {
            DateTime? validTo = ReadValidTo(token);
            // With the 5-minute margin, a token ending in 3 minutes or already ended is renewed;
            // one ending in 10 minutes is kept.
            return validTo != null && validTo - DateTime.UtcNow < RegenerationMargin;
        }

        private static DateTime? ReadValidTo(string token)
        {
            if (string.IsNullOrEmpty(token))
                return null;
            try
            {
                // ReadJwtToken throws ArgumentException for text that is not a JWT, which then
                // counts as no token.
                return new JwtSecurityTokenHandler().ReadJwtToken(token).ValidTo;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
