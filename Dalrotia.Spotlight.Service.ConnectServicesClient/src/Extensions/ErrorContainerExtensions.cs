using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions
{
    /// <summary>
    /// Extensions for types implementing <see cref="IErrorContainer" />
    /// </summary>
    public static class ErrorContainerExtensions
    {
        /// <summary>
        /// Retrieve a string representation of the containing errors
        /// </summary>
        /// <param name="errorContainer">The container</param>
        /// <returns>String with the content of all errors</returns>
        public static string GetErrorMessage(this IErrorContainer errorContainer)
        {
            // Errors are joined with CRLF and no separator precedes the first one, so two errors
            // give "A\r\nB"; an empty list gives an empty string.
            return !errorContainer.Errors.Any() ? string.Empty : errorContainer.Errors.Aggregate(string.Empty, (current, error) => current + (current == string.Empty ? string.Empty : "\r\n") + error.ToFormattedString());
        }
    }
}
