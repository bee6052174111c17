/*
 * Sends authenticated create, delete, update and list requests to a REST server with RestSharp and
 * turns each reply into a QueryResponse whose Value or Error is filled, rather than throwing. Each
 * public method builds a request and a new client on the base address, then passes them to one of
 * two RequestToServer overloads: one sends an item as a JSON body, the other adds dictionary
 * entries as parameters. Both first get a bearer token from GetValidAccessTokenAsync, which reads
 * TokenStorage and, when regeneration is needed, posts to the token endpoint and saves the result.
 * DeserializeTask then fills Value from a 200 reply and Error from any other. The only state
 * shared between calls is what TokenStorage holds.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Converters;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Services.Communication
{
    /// <summary>
    /// Shape of the JSON body that DeserializeTask reads from a non-OK reply. Either field may
    /// carry the text, and Message wins when it is not empty. Both default to an empty string
    /// rather than null.
    /// </summary>
    public class ErrorMessage
    {
        public string Message { get; set; } = "";
        public string Error { get; set; } = "";
    }

    [Obsolete("The RestService shouldn't be used and updated anymore. Use RestClient instead")]
    public static class RestService
    {
        /// <summary>
        /// Applied to every client, in milliseconds: 180000 ms is three minutes.
        /// </summary>
        static readonly int defaultTimeout = 180000;

        /// <summary>
        /// Read on each call, so each new client uses whatever Constants.BaseAddress holds at that
        /// moment.
        /// </summary>
        private static string BaseAddress => Constants.BaseAddress;

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="szUrl">url controller</param>
        /// <param name="oItemToAdd">Objet à ajouter</param>
        public static async Task<QueryResponse<T>> AddDataAsync<T>(string szUrl, T oItemToAdd)
        {
            // Built before any try, so an szUrl that is not an absolute URI throws
            // UriFormatException to the caller here. GetDataAsync instead turns this case into an
            // Error entry.
            Uri uriToSend = new Uri(szUrl);
            string strErrHeader = "Erreur à la création";

            RestRequest oRequest = new RestRequest(uriToSend, Method.POST);
            RestClient oClient = new RestClient(BaseAddress) { Timeout = defaultTimeout };
            QueryResponse<T> oQueryResponse = new QueryResponse<T>();
            if (oRequest != null)
            {
                try
                {
                    // Any exception from token retrieval, serialization or sending lands in the
                    // catch below. The response then keeps its initial Value and carries the
                    // exception text in Error.Detail.
                    await RequestToServer<T>(oClient, oRequest, oQueryResponse, oItemToAdd);
                }
                catch (Exception oException)
                {
                    oQueryResponse.Error.Header = strErrHeader;
                    oQueryResponse.Error.Message = "Erreur non specifiée";
                    oQueryResponse.Error.Detail = oException.Message;
                }
            }
            else
            {
                oQueryResponse.Error.Header = strErrHeader;
                oQueryResponse.Error.Message = $"Impossible d'effectuer la requête";
            }
            return oQueryResponse;
        }

        //Suppress
        public static async Task<QueryResponse<T>> RemoveDataAsync<T>(string szUrl, T oItemToDelete)
        {
            // Takes the same path as AddDataAsync, with the item sent as a JSON body. Only the
            // HTTP method and the error header differ.
            Uri uriToSend = new Uri(szUrl);
            string strErrHeader = "La supression est impossible.";

            RestRequest oRequest = new RestRequest(uriToSend, Method.DELETE);
            RestClient oClient = new RestClient(BaseAddress) { Timeout = defaultTimeout };
            QueryResponse<T> oQueryResponse = new QueryResponse<T>();
            if (oRequest != null)
            {
                try
                {
                    await RequestToServer<T>(oClient, oRequest, oQueryResponse, oItemToDelete);
                }
                catch (Exception oException)
                {
                    oQueryResponse.Error.Header = strErrHeader;
                    oQueryResponse.Error.Message = "Erreur non specifiée";
                    oQueryResponse.Error.Detail = oException.Message;
                }
            }
            else
            {
                oQueryResponse.Error.Header = strErrHeader;
                oQueryResponse.Error.Message = $"Impossible d'effectuer la requête";
            }
            return oQueryResponse;
        }


        //Update
        public static async Task<QueryResponse<T>> UpdateDataAsync<T>(string szUrl, T oItemToUpdate)
        {
            Uri uriToSend = new Uri(szUrl);
            string strErrHeader = "La mise à jour est impossible.";

            // A PUT through the same body-sending overload, with its own error header.
            RestRequest oRequest = new RestRequest(uriToSend, Method.PUT);
            RestClient oClient = new RestClient(BaseAddress) { Timeout = defaultTimeout };
            QueryResponse<T> oQueryResponse = new QueryResponse<T>();
            if (oRequest != null)
            {
                try
                {
                    await RequestToServer<T>(oClient, oRequest, oQueryResponse, oItemToUpdate);
                }
                catch (Exception oException)
                {
                    oQueryResponse.Error.Header = strErrHeader;
                    oQueryResponse.Error.Message = "Erreur non specifiée";
                    oQueryResponse.Error.Detail = oException.Message;
                }
            }
            else
            {
                oQueryResponse.Error.Header = strErrHeader;
                oQueryResponse.Error.Message = $"Impossible d'effectuer la requête";
            }
            return oQueryResponse;
        }

        //
        // get a collection of items
        //
        public static async Task<QueryResponse<ObservableCollection<T>>> GetDataAsync<T>(string szUrl, Dictionary<string, string> dicParameters = null)
        {
            // Value starts as an empty collection, so when the request fails or the reply is not
            // 200, callers get an empty list rather than null.
            QueryResponse<ObservableCollection<T>> oQueryResponse = new QueryResponse<ObservableCollection<T>>()
            {
                Value = new ObservableCollection<T>()
            };

            try
            {
                // The Uri is built inside the outer try, so a malformed szUrl is reported as an
                // address format error instead of being thrown.
                RestRequest oRequest = new RestRequest(new Uri(szUrl), Method.GET);
                RestClient oClient = new RestClient(BaseAddress) { Timeout = defaultTimeout };
                if (oRequest != null)
                {
                    try
                    {
                        // This call resolves to the dictionary overload. Its T is inferred as
                        // ObservableCollection<T> from oQueryResponse, which dicParameters cannot
                        // match in the item overload.
                        await RequestToServer(oClient, oRequest, oQueryResponse, dicParameters);
                    }
                    catch (Exception oException)
                    {
                        oQueryResponse.Error.Header = "Erreur à la récupération des données";
                        oQueryResponse.Error.Message = "Erreur non specifiée";
                        oQueryResponse.Error.Detail = oException.Message;
                    }
                }
                else
                {
                    oQueryResponse.Error.Header = "Erreur à la récupération des données";
                    oQueryResponse.Error.Message = $"Impossible d'effectuer la requête";
                    oQueryResponse.Error.Detail = $"Impossible d'effectuer la requête";
                }
            }
            catch (UriFormatException uriException)
            {
                oQueryResponse.Error.Header = "Impossible de récupèrer les données";
                oQueryResponse.Error.Message = "Format de l'adresse Fensatro incorrect";
                oQueryResponse.Error.Detail = uriException.Message;
            }

            return oQueryResponse;
        }

        /// <summary>
        /// Shared by add, delete and update. It attaches the token and the serialized item,
        /// executes the request and passes the reply to DeserializeTask.
        /// </summary>
        private static async Task RequestToServer<T>(RestClient oClient, RestRequest oRequest,
            QueryResponse<T> oQueryResponse, T oTargetItem)
        {
            // Any failure in token renewal, serialization or sending is written to the console and
            // thrown again, so the caller's catch records it in the response's error.
            try
            {
                // Get a valid access token and regenerate if needed
                string strToken = await GetValidAccessTokenAsync(oClient);

                oRequest.AddHeader("Content-Type", "application/json");
                oRequest.AddHeader("Authorization", $"Bearer {strToken}");
                // The item is serialized to a JSON string first and that string is handed to
                // AddJsonBody, which sends a string body as it is: the server gets the object.
                string szJsonToSend = JsonConvert.SerializeObject(oTargetItem);
                oRequest.AddJsonBody(szJsonToSend);

                IRestResponse oReponse = await oClient.ExecuteAsync(oRequest);
                // A non-OK reply does not throw here. DeserializeTask records it in the response's
                // Error fields instead.
                DeserializeTask(oReponse, oQueryResponse, "Erreur de connexion");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Used only by GetDataAsync. It has no catch of its own, so its exceptions go straight to
        /// GetDataAsync's inner catch.
        /// </summary>
        private static async Task RequestToServer<T>(RestClient oClient, RestRequest oRequest,
          QueryResponse<T> oQueryResponse, Dictionary<string, string> dicParam)
        {
            // Get a valid access token and regenerate if needed
            string strToken = await GetValidAccessTokenAsync(oClient);

            oRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            oRequest.AddHeader("Authorization", $"Bearer {strToken}");

            IRestResponse oReponse;
            if (dicParam != null)
            {
                foreach (var param in dicParam)
                {
                    // On a GET request RestSharp sends these parameters in the query string, so
                    // {"id":"5"} becomes ?id=5. A null dictionary adds nothing.
                    oRequest.AddParameter(param.Key, param.Value);
                }
            }

            oReponse = await oClient.ExecuteAsync(oRequest);
            // A reply that is not successful fills the error fields, and Value stays the empty
            // collection created by the caller.
            DeserializeTask(oReponse, oQueryResponse, "Erreur de connexion");
        }

        /// <summary>
        /// Turns one reply into either Value or Error on the given response and never throws. Every
        /// failure, including a body that isn't JSON, ends up in Error.
        /// </summary>
        private static void DeserializeTask<T>(IRestResponse task, QueryResponse<T> oQueryResponse,
            string strDefaultHeaderMsg)
        {
            try
            {
                IRestResponse oReponse = task;
                // Only status 200 counts as success. Any other code, including other 2xx codes,
                // takes the error branch.
                if (oReponse != null && oReponse.StatusCode == HttpStatusCode.OK)
                {
                    var settings = new JsonSerializerSettings().ConfigureMobileDtoConverters();

                    try
                    {
                        // The mobile DTO converters are applied only to the success payload. The
                        // error body below uses default settings.
                        oQueryResponse.Value = JsonConvert.DeserializeObject<T>(task.Content, settings);
                    }
                    catch (Exception)
                    {
                        oQueryResponse.Error.Header = "Erreur JSON";
                        oQueryResponse.Error.Message = "Erreur de lors de la déserialisation de l'objet";
                        // -1 marks a local failure, set when no HTTP status applies.
                        oQueryResponse.Error.StatusCode = -1;
                    }
                }
                else
                {
                    // If task is null, reading Content throws, and the outer catch records it as
                    // "Erreur application".
                    if (string.IsNullOrEmpty(task.Content))
                    {
                        oQueryResponse.Error.Header = "Erreur de réception de données";
                        oQueryResponse.Error.Message = "Aucune réponse reçu.";
                        oQueryResponse.Error.StatusCode = -1;
                    }
                    else
                    {
                        oQueryResponse.Error.Header = strDefaultHeaderMsg;
                        var oErrMsg = JsonConvert.DeserializeObject<ErrorMessage>(task.Content);
                        // Newtonsoft matches property names case-insensitively, so
                        // {"error":"invalid_grant"} gives Message "invalid_grant". If both fields
                        // are empty, the Error value is used, even if it is empty.
                        oQueryResponse.Error.Message = string.IsNullOrEmpty(oErrMsg?.Message) ? oErrMsg?.Error : oErrMsg.Message;
                        // The transport error text is preferred; the HTTP status description is
                        // used when it is empty.
                        oQueryResponse.Error.Detail = string.IsNullOrEmpty(task.ErrorMessage) ? task.StatusDescription : task.ErrorMessage;
                        // The numeric HTTP code, for example 404 for NotFound.
                        oQueryResponse.Error.StatusCode = (int)task.StatusCode;
                    }
                }
            }
            catch (Exception oException)
            {
                oQueryResponse.Error.Header = strDefaultHeaderMsg;
                oQueryResponse.Error.Message = "Erreur application";
                oQueryResponse.Error.Detail = oException.Message;
            }
        }

        /// <summary>
        /// Sends the current token both as the bearer header and as the "token" query parameter. It
        /// expects the reply body to be a JSON string holding the new token. The endpoint Uri is
        /// built before the try, so a malformed constant throws directly.
        /// </summary>
        private static async Task<string> RegenerateTokenAsync(RestClient oClient, string token)
        {
            var oQueryResponse = new QueryResponse<string>();
            Uri uriToSend = new(Constants.RegenerateToken);

            try
            {
                RestRequest? oRequest = new(uriToSend, Method.POST);
                oRequest?.AddHeader("Content-Type", "application/json");
                oRequest?.AddHeader("Authorization", $"Bearer {token}");
                oRequest.AddQueryParameter("token", token);

                var response = await oClient.ExecuteAsync(oRequest);

                DeserializeTask(response, oQueryResponse, "Erreur de connexion");

                // Value is filled only for a 200 reply whose body deserializes to a non-empty
                // string. Otherwise the exception below aborts the caller's request, and the
                // caller's catch records it.
                if (!string.IsNullOrEmpty(oQueryResponse.Value))
                {
                    // The new token is stored before being returned, so the next
                    // GetValidAccessTokenAsync call reads it instead of regenerating again.
                    await TokenStorage.SaveTokenAsync(oQueryResponse.Value);
                    return oQueryResponse.Value;
                }
                throw new Exception("Failed to refresh token");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored token unchanged unless TokenStorage.NeedsRegeneration says otherwise.
        /// In that case it returns the freshly regenerated token, and any failure propagates.
        /// </summary>
        private static async Task<string> GetValidAccessTokenAsync(RestClient oClient)
        {
            // Get the current token from TokenStorage
            string accessToken = await TokenStorage.GetTokenAsync();

            // Check if the token needs regeneration
            if (TokenStorage.NeedsRegeneration(accessToken))
            {
                return await RegenerateTokenAsync(oClient, accessToken);
            }

            return accessToken;
        }
    }
}
