using System.Net;
using System.Net.Sockets;

namespace Soldevik
{
    public static class Utilities
    {
        /// <summary>
        /// A localhost port that is free now, for the sign-in callback server.
        /// </summary>
        public static int GetUnusedPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
