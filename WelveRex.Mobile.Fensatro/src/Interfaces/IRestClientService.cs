/*
 * Declares the REST layer: login, logout, a versions query and generic requests whose HTTP verb is
 * a RestSharp Method. Login returns an ILoginAnswer carrying a ConnectionStatus and an error
 * string, while every other call returns a QueryAnswer.
 */
using RestSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Interfaces.Model.Parameters;
using WelveRex.Mobile.Fensatro.Models;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IRestClientService
    {
#pragma warning disable CA1716 // Les identificateurs ne doivent pas correspondre à des mots-clés
        Task<ILoginAnswer> LoginAsync(string user, string password, string codeDossier);
#pragma warning restore CA1716 // Les identificateurs ne doivent pas correspondre à des mots-clés
        Task<QueryAnswer<bool>> Logout();
        Task<QueryAnswer<T>> GetVersions<T>();
        Task<QueryAnswer<T>> SendRequest<T>(string url, Dictionary<string, string> param, Method httpMethod);
        Task<QueryAnswer<T>> SendRequestWithBody<T>(string url, IParameters param, Method httpMethod);
        /// <summary>
        /// Unlike the IParameters overload, the body here has the same type T as the expected
        /// answer.
        /// </summary>
        Task<QueryAnswer<T>> SendRequestWithBody<T>(string url, T body, Method httpMethod);
    }
}
