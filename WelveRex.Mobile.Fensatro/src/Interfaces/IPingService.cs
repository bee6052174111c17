/*
 * Declares an asynchronous check of a host at a given port, answering true or false.
 */
using System.Threading.Tasks;

namespace WelveRex.Mobile.Fensatro.Interfaces
{
    public interface IPingService
    {
        Task<bool> PingHost(string uri, int port);
    }
}
