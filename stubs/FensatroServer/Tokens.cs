// Stands in for the web service's token issuer: signed JWTs with an expiry, renewed and revoked.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace FensatroServer
{
    sealed class Tokens
    {
        const string Issuer = "FensatroWebService";
        readonly SymmetricSecurityKey key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
        readonly HashSet<string> revoked = new HashSet<string>();
        readonly JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();
        readonly TimeSpan lifetime;

        public Tokens(TimeSpan lifetime) { this.lifetime = lifetime; }

        public record Claims(string User, string Dossier, string Id);

        public string Issue(string user, string dossier)
        {
            DateTime now = DateTime.UtcNow;
            var token = new JwtSecurityToken(Issuer, Issuer,
                new[] { new Claim("sub", user), new Claim("dossier", dossier), new Claim("jti", Guid.NewGuid().ToString("N")) },
                now.AddSeconds(-1), now.Add(lifetime), new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return handler.WriteToken(token);
        }

        /// <summary>
        /// The token's claims when it is ours (signature and issuer), not revoked, and, if
        /// <paramref name="checkLifetime"/>, not expired; otherwise null.
        /// </summary>
        public Claims Validate(string token, bool checkLifetime)
        {
            if (string.IsNullOrEmpty(token))
                return null;
            try
            {
                handler.ValidateToken(token, new TokenValidationParameters
                {
                    ValidIssuer = Issuer,
                    ValidAudience = Issuer,
                    IssuerSigningKey = key,
                    ValidateLifetime = checkLifetime,
                    ClockSkew = TimeSpan.Zero,
                }, out SecurityToken validated);
                var jwt = (JwtSecurityToken)validated;
                string id = jwt.Payload.Jti;
                lock (revoked)
                    if (revoked.Contains(id))
                        return null;
                return new Claims(jwt.Payload.Sub, (string)jwt.Payload["dossier"], id);
            }
            catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
            {
                return null;
            }
        }

        public void Revoke(Claims claims)
        {
            lock (revoked)
                revoked.Add(claims.Id);
        }
    }
}
