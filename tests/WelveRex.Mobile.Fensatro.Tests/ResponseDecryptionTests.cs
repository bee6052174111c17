/*
 * Checks two steps in reading server replies. Decrypt on a RestResponse must undo the body
 * encryption, and Json.NET with the mobile DTO converters must turn a worksite body into concrete
 * DTO objects for its nested members.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RestSharp;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.Services.HttpHandlers;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    public class ResponseDecryptionTests
    {
        [Fact]
        public void ABodyEncryptedAsTheProtocolSaysIsReadBack()
        {
            const string json = "{\"Code\":\"CH01\",\"Description\":\"Résidence Les Tilleuls\"}";
            using var aes = Aes.Create();
            aes.Key = Constants.WelverexAPIKey.ToByteArray();
            aes.GenerateIV();
            // The body is the random IV followed by the AES-CBC cipher text with PKCS7 padding,
            // all Base64-encoded. Decrypt therefore has to take the first 16-byte block as the IV
            // and the rest as cipher text.
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV, PaddingMode.PKCS7);
            var response = new RestResponse { Content = Convert.ToBase64String(aes.IV.Concat(cipher).ToArray()) };

            Assert.Equal(json, response.Decrypt().Content);
        }

        [Fact]
        public void AWorksiteWithAddressesAndContactsIsRead()
        {
            const string json = "{\"Code\":\"CH01\",\"Adresse\":{\"Ville\":\"Lyon\"},\"AdresseChantier\":{\"Ville\":\"Villeurbanne\"}," +
                "\"ListeContact\":[{\"Nom\":\"Martin\",\"IsDefaultContact\":true}],\"DateDebutChantier\":\"2026-03-02T00:00:00\"}";

            var chantier = JsonConvert.DeserializeObject<ChantierDto>(json, new JsonSerializerSettings().ConfigureMobileDtoConverters());

            // These IsType checks require the converters to produce exactly AdresseDto and
            // ContactDto objects for these members.
            Assert.Equal("Lyon", Assert.IsType<AdresseDto>(chantier.Adresse).Ville);
            Assert.Equal("Villeurbanne", Assert.IsType<AdresseDto>(chantier.AdresseChantier).Ville);
            Assert.True(Assert.IsType<ContactDto>(Assert.Single(chantier.ListeContact)).IsDefaultContact);
            Assert.Equal(new DateTime(2026, 3, 2), chantier.DateDebutChantier);
        }
    }
}
