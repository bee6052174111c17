/*
 * Checks WorksiteDataService's cache of worksite keys against a fake REST client that counts its
 * GET calls and stamps each answer with the user code and the call number. Equal codes on two
 * reads mean the second read came from the cache, and different codes mean it went back to the
 * client. The first test alternates UseCache and LoadFromServer; the second asks for two users and
 * expects two calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RestSharp;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services;
using Xunit;
using ResponseStatus = WelveRex.Mobile.Fensatro.Models.ResponseStatus;

namespace WelveRex.Mobile.Fensatro.Tests
{
    public class DataCacheTests
    {
        /// <summary>
        /// Answers each GET with the worksite keys of the user asked for, numbered by call.
        /// </summary>
        class CountingRestClient : IRestClientService
        {
            /// <summary>
            /// Each request's parameters, in call order. The list's Count is the number the next
            /// answer's code ends with.
            /// </summary>
            public List<Dictionary<string, string>> Calls { get; } = new List<Dictionary<string, string>>();

            public Task<QueryAnswer<T>> SendRequest<T>(string url, Dictionary<string, string> param, Method httpMethod)
            {
                Calls.Add(param);
                // The code is the CodeUtilisateur value plus the call number, so the first call
                // for "cache-x" answers "cache-x-1" and the next "cache-x-2". The double cast
                // works only when T is ObservableCollection<KeyDto> or a type it converts to.
                var keys = new ObservableCollection<KeyDto> { new KeyDto { Code = param["CodeUtilisateur"] + "-" + Calls.Count } };
                return Task.FromResult(new QueryAnswer<T> { Status = ResponseStatus.Ok, Value = (T)(object)keys });
            }

            /// <summary>
            /// The remaining members throw, so a test fails if the service reaches any of them.
            /// </summary>
            public Task<ILoginAnswer> LoginAsync(string user, string password, string codeDossier) => throw new NotSupportedException();
            public Task<QueryAnswer<bool>> Logout() => throw new NotSupportedException();
            public Task<QueryAnswer<T>> GetVersions<T>() => throw new NotSupportedException();
            public Task<QueryAnswer<T>> SendRequestWithBody<T>(string url, IParameters param, Method httpMethod) => throw new NotSupportedException();
            public Task<QueryAnswer<T>> SendRequestWithBody<T>(string url, T body, Method httpMethod) => throw new NotSupportedException();
        }

        [Fact]
        public async Task UseCacheReadsWhatTheLastServerLoadStoredAndLoadFromServerAsksAgain()
        {
            TestEnvironment.Init();
            var rest = new CountingRestClient();
            var service = new WorksiteDataService(rest);
            // The user code is new to each run, so the first UseCache read cannot find an entry
            // stored under it earlier.
            var parameters = new KeyChantierParameters("D01", "cache-" + Guid.NewGuid());

            var first = await service.GetWorksiteKeysAsync(parameters, LoadType.UseCache);
            var cached = await service.GetWorksiteKeysAsync(parameters, LoadType.UseCache);
            var reloaded = await service.GetWorksiteKeysAsync(parameters, LoadType.LoadFromServer);
            var cachedAgain = await service.GetWorksiteKeysAsync(parameters, LoadType.UseCache);

            // Trace: first makes call 1 and gets "…-1", cached reads "…-1" with no call, reloaded
            // makes call 2 and gets "…-2", and cachedAgain reads "…-2". That is two calls in all.
            Assert.Equal(2, rest.Calls.Count);
            Assert.Equal(ResponseStatus.Ok, cached.Status);
            Assert.Equal(first.Value[0].Code, cached.Value[0].Code);
            Assert.NotEqual(first.Value[0].Code, reloaded.Value[0].Code);
            Assert.Equal(reloaded.Value[0].Code, cachedAgain.Value[0].Code);
        }

        [Fact]
        public async Task EachUserHasItsOwnCacheEntry()
        {
            TestEnvironment.Init();
            var rest = new CountingRestClient();
            var service = new WorksiteDataService(rest);
            string run = Guid.NewGuid().ToString();

            // Same dossier, two users. Had durand read martin's entry, there would be one call and
            // a code starting with "martin-".
            var martin = await service.GetWorksiteKeysAsync(new KeyChantierParameters("D01", "martin-" + run), LoadType.UseCache);
            var durand = await service.GetWorksiteKeysAsync(new KeyChantierParameters("D01", "durand-" + run), LoadType.UseCache);

            Assert.Equal(2, rest.Calls.Count);
            Assert.StartsWith("martin-", martin.Value[0].Code);
            Assert.StartsWith("durand-", durand.Value[0].Code);
        }
    }
}
