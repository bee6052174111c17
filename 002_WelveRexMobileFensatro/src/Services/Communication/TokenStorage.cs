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
        public static async Task SaveTokenAsync(string token)
        {
            await SecureStorage.SetAsync("oauth_token", token);
        }

        public static async Task EmptyTokenAsync()
        {
            await SecureStorage.SetAsync("oauth_token", String.Empty);
        }

        public static async Task<String> GetTokenAsync()
        {
            return await SecureStorage.GetAsync("oauth_token");
        }
    }
}
