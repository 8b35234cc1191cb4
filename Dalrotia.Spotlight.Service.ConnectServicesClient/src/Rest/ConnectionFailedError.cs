/*
 * Turns connection failures into an HttpRequestException instead of the JSON API exception that
 * other REST errors produce.
 */
using System.Net.Http;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    public class ConnectionFailedError : RestError
    {
        public ConnectionFailedError(string error) : base(error)
        {
        }

        /// <summary>
        /// The message loses trailing dots and colons before the error text is appended. For
        /// example, "Failed to send request:" with error "timeout" becomes "Failed to send request
        /// : timeout".
        /// </summary>
        public override System.Exception ToException(string message) => new HttpRequestException(message?.TrimEnd('.', ':') + (string.IsNullOrEmpty(Error) ? string.Empty : " : " + Error));
    }
}
