/*
 * Gives tests the app's API services, registered as the app registers them plus the host logger,
 * talking to a FensatroServer started for each instance. The constructor sets process-wide state
 * (Settings address and port, EssentialsStandIn.StorageFolder), so tests using it belong to the
 * non-parallel ServerCollection. LoginAsync asserts that login succeeds. Dispose disposes the
 * services, stops the server and deletes the temp storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FensatroServer;
using Microsoft.Extensions.DependencyInjection;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Services;
using WelveRex.Mobile.Fensatro.Services.Communication;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Essentials;
using Xunit;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>The tests that set the app's server address run one at a time.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ServerCollection
    {
        public const string Name = "FensatroServer";
    }

    /// <summary>
    /// The app's data services and RestClientService, registered as the app does, talking to a
    /// fresh FensatroServer on loopback, with a token store of their own.
    /// </summary>
    sealed class AppOnServer : IDisposable
    {
        readonly RunningServer server;
        readonly ServiceProvider services;
        readonly string storage;

        public AppOnServer(TimeSpan? tokenLifetime = null)
        {
            TestEnvironment.Init();
            // Settings.Port below is read from this started server, so the server must start
            // first.
            server = Server.Start(0, tokenLifetime);
            storage = Directory.CreateTempSubdirectory("fensatro-tests-").FullName;
            EssentialsStandIn.StorageFolder = storage;
            Settings.IpAddr = "http://127.0.0.1";
            Settings.Port = server.Port;
            services = DependencyInjectionContainer.ConfigureApiService(new ServiceCollection()).AddScoped<ILoggerService, FormsHost.HostLoggerService>().BuildServiceProvider();
        }

        public T Get<T>() => services.GetRequiredService<T>();

        public IRestClientService Rest => Get<IRestClientService>();

        public async Task LoginAsync(string user = "MARTIN", string password = "martin", string dossier = "D01")
        {
            ILoginAnswer answer = await Rest.LoginAsync(user, password, dossier);
            // On failure the assertion shows the answer's error text.
            Assert.True(answer.Status == ConnectionStatus.Ok, answer.Error);
        }

        public void Dispose()
        {
            services.Dispose();
            server.Dispose();
            // Deletes the storage folder and everything in it, after the services and server are
            // disposed.
            Directory.Delete(storage, true);
        }
    }
}
