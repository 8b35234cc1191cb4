/*
 * Builds HttpRequestor instances: CreateUnsecure passes true with no timeout, and Create passes
 * false with the caller's timeout.
 */
using System;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    [ExportEx(typeof(IHttpRequestorFactory))]
    internal class HttpRequestorFactory : IHttpRequestorFactory
    {
        public IHttpRequestor CreateUnsecure()
        {
            return new HttpRequestor(true, null);
        }

        public IHttpRequestor Create(TimeSpan requestTimeout)
        {
            return new HttpRequestor(false, requestTimeout);
        }
    }
}
