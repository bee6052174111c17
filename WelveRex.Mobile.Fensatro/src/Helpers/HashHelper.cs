using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace WelveRex.Mobile.Fensatro.Helpers
{
    public static class HashHelper
    {
        /// <summary>
        /// SHA-1 of the JSON form of the values, in hexadecimal: equal contents give equal keys.
        /// </summary>
        public static string GenerateSHA1(object[] values)
        {
            using (var sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(values)));
                var text = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    text.Append(b.ToString("x2"));
                return text.ToString();
            }
        }
    }
}
