using System;
using System.IO;
using System.Security.Cryptography;
using RestSharp;

namespace WelveRex.Mobile.Fensatro.Services.HttpHandlers
{
    public static class ResponseDecryption
    {
        /// <summary>
        /// The web service sends its replies as the base64 text of a 16-byte IV followed by the
        /// AES-CBC ciphertext of the JSON, keyed with the API key; Content becomes the JSON.
        /// </summary>
        public static IRestResponse Decrypt(this IRestResponse response)
        {
            byte[] data = Convert.FromBase64String(response.Content);
            using (var aes = Aes.Create())
            {
                aes.Key = Constants.WelverexAPIKey.ToByteArray();
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                using (var reader = new StreamReader(new CryptoStream(new MemoryStream(data, 16, data.Length - 16), decryptor, CryptoStreamMode.Read)))
                    response.Content = reader.ReadToEnd();
            }
            return response;
        }
    }
}
