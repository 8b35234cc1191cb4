using System;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    /// <summary>
    /// Creates a customized instance of a http requestor
    /// </summary>
    public interface IHttpRequestorFactory
    {
        /// <summary>
        /// Creates a unsecure HTTP requester with the default request timeout.
        /// </summary>
        IHttpRequestor CreateUnsecure();

        /// <summary>
        /// Creates a HTTP requester with a specified request timeout.
        /// </summary>
        IHttpRequestor Create(TimeSpan requestTimeout);
    }
}
