/*
 * Tests the account side of the REST client against a running test server, with each test on its
 * own AppOnServer whose Get resolves the app's data services. The tests cover what can be read
 * before login (users, dossiers, the version), login and logout, refused logins, renewal of an
 * expired token, and how server errors reach a reply's Status and Exception. Token state is read
 * through the static TokenStorage. The shared xUnit collection keeps these tests from running in
 * parallel with the other server tests.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Exceptions.RestException;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Communication;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>Log in, tokens, the version and error replies, through RestClientService against FensatroServer.</summary>
    [Collection(ServerCollection.Name)]
    public class ServerAccountTests
    {
        const LoadType Fresh = LoadType.LoadFromServer;

        [Fact]
        public async Task UsersAndDossiersAreReadBeforeLoginThenLoginAndLogoutWork()
        {
            using var app = new AppOnServer();
            var users = app.Get<IUserDataService>();
            var dossiers = app.Get<IDossierDataService>();

            Assert.Equal(new[] { "MARTIN", "DURAND", "PETIT" }, (await users.GetKeys()).Value.Select(k => k.Code));
            UtilisateurDto durand = (await users.GetUserAsync(new UtilisateurParameters { Code = "DURAND" })).Value;
            // Tuple equality compares element by element, so one assertion covers the description
            // and the three rights fields.
            Assert.Equal(("Sophie Durand", 2, 0, 0), (durand.Description, durand.ModificationCSaisieMO, durand.CreationCSaisieML, durand.AutorisationGED));
            Assert.Equal("D01", Assert.Single((await dossiers.GetKeysByUser(new KeyDossierParameters("DURAND"), Fresh)).Value).Code);

            await app.LoginAsync();
            Assert.False(TokenStorage.IsTokenExpired(await TokenStorage.GetTokenAsync()));
            DossierDto dossier = (await dossiers.GetDossierAsync(new DossierParameters("D01"), Fresh)).Value;
            Assert.Equal(("Bâtiments Martin SA", "€", "0"), (dossier.Description, dossier.DeviseDefaut.Symbole, dossier.PreferenceTypeBonDefaut));

            // After logout, the same dossier read is expected to fail, so the stored token must no
            // longer grant access.
            Assert.True((await app.Rest.Logout()).Value);
            Assert.Equal(ResponseStatus.Failed, (await dossiers.GetDossierAsync(new DossierParameters("D01"), Fresh)).Status);
        }

        [Fact]
        public async Task AWrongPasswordOrAForbiddenDossierIsRefused()
        {
            using var app = new AppOnServer();

            ILoginAnswer wrong = await app.Rest.LoginAsync("MARTIN", "faux", "D01");
            ILoginAnswer forbidden = await app.Rest.LoginAsync("DURAND", "durand", "D02");

            // A wrong password and a dossier the user may not open give the same status and
            // message, and neither leaves a token stored.
            Assert.Equal((ConnectionStatus.Failed, "Mauvais identifiant ou mot de passe"), (wrong.Status, wrong.Error));
            Assert.Equal((ConnectionStatus.Failed, "Mauvais identifiant ou mot de passe"), (forbidden.Status, forbidden.Error));
            Assert.Null(await TokenStorage.GetTokenAsync());
        }

        [Fact]
        public async Task AnExpiredTokenIsRegeneratedBeforeTheCall()
        {
            using var app = new AppOnServer(tokenLifetime: TimeSpan.FromSeconds(2));
            await app.LoginAsync();
            string first = await TokenStorage.GetTokenAsync();
            // With a two-second lifetime, waiting 2.5 seconds leaves the first token half a second
            // past expiry before the next call.
            await Task.Delay(2500);
            Assert.True(TokenStorage.IsTokenExpired(first));

            // This call starts with an expired token yet must return Ok, and the token stored
            // afterwards must expire later than the first one.
            var keys = await app.Get<IWorksiteDataService>().GetWorksiteKeysAsync(new KeyChantierParameters("D01", "MARTIN"), Fresh);

            Assert.Equal(ResponseStatus.Ok, keys.Status);
            string second = await TokenStorage.GetTokenAsync();
            // ReadJwtToken only parses the token without validating it, which is why the expired
            // first token can still be read for its ValidTo.
            Assert.True(new JwtSecurityTokenHandler().ReadJwtToken(second).ValidTo > new JwtSecurityTokenHandler().ReadJwtToken(first).ValidTo);
        }

        [Fact]
        public async Task AnErrorReplyReachesTheAnswer()
        {
            using var app = new AppOnServer();
            await app.LoginAsync();

            var unknownSite = await app.Get<IWorksiteDataService>().GetWorksiteAsync(new ChantierParameters { Code = "CH999" });
            var unknownDossier = await app.Get<ISupplierDataService>().GetSupplierKeysAsync(new KeyFournisseurParameters("D99"), Fresh);

            Assert.Equal((ResponseStatus.Failed, "Chantier CH999 introuvable."), (unknownSite.Status, unknownSite.Exception.Message));
            // An unknown dossier must surface as the specific FensatroInstanceNotFoundException,
            // still carrying the server's message.
            Assert.Equal("Le dossier D99 n'existe pas sur ce serveur.", Assert.IsType<FensatroInstanceNotFoundException>(unknownDossier.Exception).Message);
        }

        [Fact]
        public async Task TheVersionIsReadBeforeLogin()
        {
            using var app = new AppOnServer();

            // No login happens first, so the version endpoint has to answer without a token.
            var version = await app.Rest.GetVersions<VersionDto>();

            Assert.Equal(("1.2.0", "1.0.0"), (version.Value.APIVersion, version.Value.MinAPKVersion));
        }
    }
}
