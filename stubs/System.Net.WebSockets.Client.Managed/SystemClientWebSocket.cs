// Replaces SystemClientWebSocket of the System.Net.WebSockets.Client.Managed library: hands on to the framework's ClientWebSocket.
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.WebSockets
{
    /// <summary>Creates and connects client web sockets through the framework's own ClientWebSocket.</summary>
    public static class SystemClientWebSocket
    {
        public static WebSocket CreateClientWebSocket()
        {
            return new ClientWebSocket();
        }

        public static Task ConnectAsync(WebSocket clientWebSocket, Uri uri, CancellationToken cancellationToken)
        {
            return ((ClientWebSocket)clientWebSocket).ConnectAsync(uri, cancellationToken);
        }
    }
}
