using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions
{
    /// <summary>
    /// Extensions for the <see cref="Error" /> object
    /// </summary>
    public static class ErrorExtensions
    {
        /// <summary>
        /// Returns a string with the contents of the Error in an human readable format
        /// </summary>
        /// <param name="error">The <see cref="Error" /></param>
        /// <returns>String with the Error content</returns>
        public static string ToFormattedString(this Error error)
        {
            // Empty parts are dropped before joining, so an error with only a code and a detail
            // reads "code : detail".
            return string.Join(" : ", new[] { error.Code, error.Title, error.Detail }.NonEmpty());
        }
    }
}
