/*
 * Sends HTTP calls through one RestSharp client aimed at the configured host and port. Login saves
 * the token the server returns. Data calls go through GetValidAccessTokenAsync, which renews a
 * token near its end before attaching it as a bearer header. Every request ends in ExecuteRequest,
 * which turns timeouts and non-OK statuses into exceptions and deserializes OK bodies. The public
 * methods catch those exceptions, log them and report them in a QueryAnswer or LoginAnswer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Security;
using RestSharp;
using Newtonsoft.Json;
using WelveRex.Mobile.Fensatro.Services.HttpHandlers;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Exceptions.RestException;
using ResponseStatus = WelveRex.Mobile.Fensatro.Models.ResponseStatus;

namespace WelveRex.Mobile.Fensatro.Services.Communication
{
    public class RestClientService : IRestClientService
    {
        private readonly ILoggerService loggerService;
        private readonly RestClient restClient;

        private static Guid ApiKey => Guid.Parse("00000000-0000-0000-0000-000000000000");

        /// <summary>
        /// Read only once, when the constructor builds the client, so later changes to Settings do
        /// not reach an existing instance.
        /// </summary>
        private static string ServiceAddress => $"https://{Settings.IpAddr}:{Settings.Port}";

        public RestClientService(ILoggerService loggerService)
        {
            this.loggerService = loggerService;
            this.restClient = GetBasicRestClient();
        }

        private RestClient GetBasicRestClient()
        {
            // The timeout is in milliseconds: a request waits up to 30 seconds, and then
            // ExecuteRequest throws a TimeoutException.
            return new RestClient(ServiceAddress) { Timeout = 30000 };
        }

        /// <summary>
        /// A blank user or password fails at once, with no request. The user name and dossier code
        /// go as query parameters and the password goes in the JSON body. A token in the reply is
        /// saved through TokenStorage and reported as Ok; otherwise the server's error text is
        /// passed back.
        /// </summary>
        public async Task<ILoginAnswer> LoginAsync(string user, string password, string codeDossier)
        {
            if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(password))
            {
                return new LoginAnswer() { Status = ConnectionStatus.Failed, Error = "L'utilisateur ou le mot de passe ne peut pas être vide" };
            }

            Uri uri = new Uri(Constants.GetToken);

            try
            {
                RestRequest restRequest = new RestRequest(uri, Method.POST);
                
                restRequest.AddQueryParameter("userName", user);
                restRequest.AddJsonBody(new { password });
                restRequest.AddQueryParameter("codeDossier", codeDossier);
                
                var authResponse = await ExecuteRequest<AuthResponse>(restRequest);

                if (authResponse?.Token != null)
                {
                    await TokenStorage.SaveTokenAsync(authResponse.Token);
                    return new LoginAnswer() { Status = ConnectionStatus.Ok, Error = string.Empty };
                }
                else
                {
                    return new LoginAnswer() { Status = ConnectionStatus.Failed, Error = authResponse.Error };
                }
            }
            catch (Exception e)
            {
                // Exceptions from the request, including timeouts and non-OK statuses, are logged
                // and end in the generic failure below rather than reaching the caller.
                loggerService.LogException(e, nameof(LoginAsync));
            }

            return new LoginAnswer() { Status = ConnectionStatus.Failed, Error = "Erreur non spécifiée" };
        }

        /// <summary>
        /// Sends the stored token as it is, without the renewal step, and puts the boolean the
        /// server returns into the answer.
        /// </summary>
        public async Task<QueryAnswer<bool>> Logout()
        {
            QueryAnswer<bool> answer = new QueryAnswer<bool>();

            try
            {
                var token = await TokenStorage.GetTokenAsync();

                Uri uri = new Uri(Constants.Logout);
                RestRequest restRequest = new RestRequest(uri, Method.POST);

                restRequest?.AddHeader("Content-Type", "application/json");
                restRequest?.AddHeader("Authorization", "Bearer " + token);

                var logout =  await ExecuteRequest<bool>(restRequest);

                answer.Status = ResponseStatus.Ok;
                answer.Value = logout;
            }
            catch (Exception e)
            {
                loggerService.LogException(e, nameof(Logout));
                answer.Status = ResponseStatus.Failed;
                answer.Exception = e;
            }

            return answer;
        }

        /// <summary>
        /// Sends no Authorization header, so it can run before any token exists; a null result is
        /// reported as NoAnswerReceived.
        /// </summary>
        public async Task<QueryAnswer<T>> GetVersions<T>()
        {
            QueryAnswer<T> answer = new QueryAnswer<T>();

            try
            {
                Uri uri = new Uri(Constants.GetVersion);
                RestRequest restRequest = new RestRequest(uri, Method.GET);

                restRequest?.AddHeader("Content-Type", "application/x-www-form-urlencoded");

                T versionDto = await ExecuteRequest<T>(restRequest);

                if (versionDto != null)
                {
                    answer.Status = ResponseStatus.Ok;
                    answer.Value = versionDto;
                }
                else
                {
                    answer.Status = ResponseStatus.NoAnswerReceived;
                    answer.Exception = new EmptyDataException();
                }
            }
            catch (Exception e)
            {
                loggerService.LogException(e, nameof(GetVersions));
                answer.Status = ResponseStatus.Failed;
                answer.Exception = e;
            }

            return answer;
        }

        public async Task<QueryAnswer<T>> SendRequest<T>(string url, Dictionary<string, string> param, Method httpMethod)
        {
            // Thrown before the try block, so an empty URL reaches the caller as an exception and
            // not as a Failed answer.
            if (string.IsNullOrWhiteSpace(url))
                throw new EmptyUrlException();

            QueryAnswer<T> answer = new QueryAnswer<T>();

            try
            {
                Uri uri = new Uri(url);
                RestRequest restRequest = await GetRequestWithParams(uri, httpMethod, param);

                T data = await ExecuteRequest<T>(restRequest);

                // A null result also covers a body that DeserializeTask could not parse, since it
                // logs the error and returns default(T).
                if (data != null)
                {
                    answer.Status = ResponseStatus.Ok;
                    answer.Value = data;
                }
                else
                {
                    answer.Status = ResponseStatus.NoAnswerReceived;
                    answer.Exception = new EmptyDataException();
                }
            }
            catch (Exception e)
            {
                // Renewal failures, timeouts, non-OK statuses and malformed URLs all end here, and
                // the exception is kept on the answer.
                loggerService.LogException(e, nameof(SendRequest));
                answer.Status = ResponseStatus.Failed;
                answer.Exception = e;
            }

            return answer;
        }

        public async Task<QueryAnswer<T>> SendRequestWithBody<T>(string url, IParameters param, Method httpMethod)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new EmptyUrlException();

            QueryAnswer<T> answer = new QueryAnswer<T>();

            try
            {
                // Renewal runs before the request is built, so a token within five minutes of its
                // end is replaced and the new one is sent.
                var token = await GetValidAccessTokenAsync();

                Uri uri = new Uri(url);
                RestRequest restRequest = new RestRequest(uri, httpMethod);

                restRequest?.AddHeader("Content-Type", "application/json");
                restRequest?.AddHeader("Authorization", "Bearer " + token);
                restRequest.AddJsonBody(JsonConvert.SerializeObject(param));

                T data = await ExecuteRequest<T>(restRequest);

                if (data != null)
                {
                    answer.Status = ResponseStatus.Ok;
                    answer.Value = data;
                }
                else
                {
                    answer.Status = ResponseStatus.NoAnswerReceived;
                    answer.Exception = new EmptyDataException();
                }
            }
            catch (Exception e)
            {
                loggerService.LogException(e, nameof(SendRequestWithBody));
                answer.Status = ResponseStatus.Failed;
                answer.Exception = e;
            }

            return answer;
        }

        /// <summary>
        /// Follows the same flow as the IParameters overload, but the body is a T and the reply is
        /// read back as T.
        /// </summary>
        public async Task<QueryAnswer<T>> SendRequestWithBody<T>(string url, T body, Method httpMethod)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new EmptyUrlException();

            QueryAnswer<T> answer = new QueryAnswer<T>();

            try
            {
                var token = await GetValidAccessTokenAsync();

                Uri uri = new Uri(url);
                RestRequest restRequest = new RestRequest(uri, httpMethod);

                restRequest?.AddHeader("Content-Type", "application/json");
                restRequest?.AddHeader("Authorization", "Bearer " + token);
                restRequest.AddJsonBody(JsonConvert.SerializeObject(body));

                T data = await ExecuteRequest<T>(restRequest);

                if (data != null)
                {
                    answer.Status = ResponseStatus.Ok;
                    answer.Value = data;
                }
                else
                {
                    answer.Status = ResponseStatus.NoAnswerReceived;
                    answer.Exception = new EmptyDataException();
                }
            }
            catch (Exception e)
            {
                loggerService.LogException(e, nameof(SendRequestWithBody));
                answer.Status = ResponseStatus.Failed;
                answer.Exception = e;
            }

            return answer;
        }

        /// <summary>
        /// Each pair is added with AddParameter; for GET, RestSharp sends such parameters in the
        /// query string. A null dictionary yields a request with headers only.
        /// </summary>
        private async Task<RestRequest> GetRequestWithParams(Uri uri, Method method, Dictionary<string,string> param)
        {
            var token = await GetValidAccessTokenAsync();
            RestRequest restRequest = new RestRequest(uri, method);

            restRequest?.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // With no stored token, NeedsRegeneration is false, so the header is "Bearer "
            // followed by nothing.
            restRequest?.AddHeader("Authorization", "Bearer " + token);
            if (param == null)
                return restRequest;

            foreach(var p in param)
            {
                restRequest.AddParameter(p.Key, p.Value);
            }

            return restRequest;
        }

        /// <summary>
        /// Every call passes through here. A 200 returns raw bytes for PDF content and deserialized
        /// JSON otherwise. A 409 becomes FensatroInstanceNotFoundException carrying the raw body.
        /// Any other status throws with the body read as a JSON string message.
        /// </summary>
        private async Task<T> ExecuteRequest<T>(RestRequest restRequest)
        {
            IRestResponse response = await restClient.ExecuteAsync(restRequest);

            if (response.ResponseStatus == RestSharp.ResponseStatus.TimedOut)
                throw new TimeoutException("Le serveur à mis trop de temps à répondre.");

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Convert.ChangeType hands back the byte array unchanged only when T is byte[];
                // for any other T the conversion throws.
                if (response.ContentType == "application/pdf")
                    return (T)Convert.ChangeType(response.RawBytes, typeof(T));
                
                // AuthResponse replies from login and renewal are read as received; every other
                // payload first goes through the Decrypt extension.
                return (typeof(T) != typeof(AuthResponse)
                    ? (await DeserializeTask<T>(response.Decrypt()))
                    : (await DeserializeTask<T>(response)));
            }
            
            if (response.StatusCode == HttpStatusCode.Conflict)
                throw new FensatroInstanceNotFoundException(response.Content);

            throw new Exception(JsonConvert.DeserializeObject<string>(response.Content));
        }

        /// <summary>
        /// Parses on a pool thread with the DTO converters; a null response or a parse error
        /// returns default(T), and parse errors are also logged.
        /// </summary>
        private async Task<T> DeserializeTask<T>(IRestResponse responseToDeserialize)
        {
            if (responseToDeserialize != null)
            {
                try
                {
                    var settings = new JsonSerializerSettings().ConfigureMobileDtoConverters();
                    return (await Task.Run(() => JsonConvert.DeserializeObject<T>(responseToDeserialize.Content, settings)));
                }
                catch (Exception e)
                {
                    loggerService.LogException(e, nameof(DeserializeTask));
                }
            }

            return default(T);
        }

        /// <summary>
        /// NeedsRegeneration is true when the token ends within five minutes or has already ended.
        /// A token ending in 3 minutes is renewed (3 &lt; 5), while one ending in 10 is reused. A
        /// missing or unreadable token is returned unchanged.
        /// </summary>
        private async Task<string> GetValidAccessTokenAsync()
        {
            var token = await TokenStorage.GetTokenAsync();
            if (TokenStorage.NeedsRegeneration(token))
            {
                return await RegenerateTokenAsync(token);
            }
            return token;
        }

        /// <summary>
        /// Sends the current token both as the bearer header and as the token query parameter. A
        /// reply without a token throws, and that exception, like any request failure, passes to
        /// the calling method's catch.
        /// </summary>
        private async Task<string> RegenerateTokenAsync(string token)
        {
            var uri = new Uri(Constants.RegenerateToken);

            try
            {
                RestRequest restRequest = new RestRequest(uri, Method.POST);

                restRequest?.AddHeader("Content-Type", "application/json");
                restRequest?.AddHeader("Authorization", "Bearer " + token);
                restRequest.AddQueryParameter("token", token);

                var response = await ExecuteRequest<AuthResponse>(restRequest);

                if (response?.Token != null)
                {
                    // The new token is saved before it is returned, so later calls read it from
                    // storage.
                    await TokenStorage.SaveTokenAsync(response.Token);
                    return response.Token;
                }
                else
                {
                    throw new Exception("Failed to refresh token");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
