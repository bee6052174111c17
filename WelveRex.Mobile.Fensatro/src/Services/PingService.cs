using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Interfaces;

namespace WelveRex.Mobile.Fensatro.Services
{
    public class PingService : IPingService
    {
        private const int TimeoutMilliseconds = 3000;

        /// <summary>
        /// Opens a TCP connection to the host and port; the address may carry a scheme such as
        /// "https://", which is dropped.
        /// </summary>
        public async Task<bool> PingHost(string uri, int port)
        {
            string host = uri.Contains("://") ? new Uri(uri).Host : uri;
            try
            {
                using (var client = new TcpClient())
                {
                    Task connection = client.ConnectAsync(host, port);
                    if (await Task.WhenAny(connection, Task.Delay(TimeoutMilliseconds)) != connection)
                        return false;
                    await connection;
                    return client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
