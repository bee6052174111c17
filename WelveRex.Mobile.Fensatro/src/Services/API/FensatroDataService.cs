/*
 * Gives API services a base that routes GET, POST, PUT and DELETE calls through an
 * IRestClientService and hands back a QueryAnswer. Only GetNewDataAsync uses the MonkeyCache
 * barrel: it reads a stored value when asked to and stores each successful fetch under a key made
 * from the URL and parameters. The other helpers go straight to the REST service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using RestSharp;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Helpers;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;
using ResponseStatus = WelveRex.Mobile.Fensatro.Models.ResponseStatus;

namespace WelveRex.Mobile.Fensatro.Services.API
{
    public abstract class FensatroDataService
    {
        private readonly IRestClientService restService;

        public FensatroDataService(IRestClientService restService)
        {
            this.restService = restService;
        }

        /// <summary>
        /// The cache is read only when loadType is UseCache and the entry has not expired; every
        /// other case, including the default LoadFromServer, asks the server.
        /// </summary>
        protected async Task<QueryAnswer<T>> GetNewDataAsync<T>(string url, Dictionary<string, string> param, LoadType loadType = LoadType.LoadFromServer)
        {
            var answer = new QueryAnswer<T>();
            // The key comes from HashHelper.GenerateSHA1 over the URL and the parameter dictionary
            // together.
            string cacheKey = GetCacheKey(new object[] { url, param });
            if (!Barrel.Current.IsExpired(cacheKey) && loadType == LoadType.UseCache)
            {
                var result = Barrel.Current.Get<T>(cacheKey);
                // If the stored value is null, the answer stays a fresh QueryAnswer and no request
                // is sent.
                if (result != null)
                {
                    answer.Status = ResponseStatus.Ok;
                    answer.Value = result;
                }
            }
            else
            {
                answer = await restService.SendRequest<T>(url, param, Method.GET);
                // Only Ok answers are written, so a failed call leaves any cached entry as it was.
                if (answer.Status == ResponseStatus.Ok)
                    CacheHelper.SaveInCache(cacheKey, answer.Value);
            }
            return answer;
        }

        /// <summary>
        /// Issues the same GET as GetNewDataAsync but never reads or writes the cache.
        /// </summary>
        protected async Task<QueryAnswer<T>> DownloadDataAsync<T>(string url, Dictionary<string, string> param)
        {
            return await restService.SendRequest<T>(url, param, Method.GET);
        }

        private string GetCacheKey(object[] arr)
        {
            return HashHelper.GenerateSHA1(arr);
        }

        protected async Task<QueryAnswer<T>> PostDataAsync<T>(string url, IParameters param)
        {
            return await restService.SendRequestWithBody<T>(url, param, Method.POST);
        }

        /// <summary>
        /// The response is deserialized into the same type T as the body.
        /// </summary>
        protected async Task<QueryAnswer<T>> PostDataAsync<T>(string url, T body)
        {
            return await restService.SendRequestWithBody<T>(url, body, Method.POST);
        }

        protected async Task<QueryAnswer<T>> PutDataAsync<T>(string url, IParameters param)
        {
            return await restService.SendRequestWithBody<T>(url, param, Method.PUT);
        }

        protected async Task<QueryAnswer<T>> PutDataAsync<T>(string url, T body)
        {
            return await restService.SendRequestWithBody<T>(url, body, Method.PUT);
        }

        protected async Task<QueryAnswer<T>> DeleteDataAsync<T>(string url, Dictionary<string, string> param)
        {
            return await restService.SendRequest<T>(url, param, Method.DELETE);
        }

        protected async Task<QueryAnswer<T>> DeleteDataAsync<T>(string url, T body)
        {
            return await restService.SendRequestWithBody<T>(url, body, Method.DELETE);
        }
    }
}
