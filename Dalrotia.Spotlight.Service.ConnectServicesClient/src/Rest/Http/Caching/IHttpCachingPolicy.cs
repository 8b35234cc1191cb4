/*
 * Decides caching for each HTTP exchange: whether a request may read from the cache, whether a
 * response is written, the expiration timeout, which may be null, and the cache key taken from the
 * request.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Caching;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching
{
    public interface IHttpCachingPolicy
    {
        bool ShouldReadFromCache(IHttpRequestMessage request);

        bool ShouldWriteToCache(IHttpResponseMessage response);
        
        TimeSpan? GetExpirationTimeout(IHttpRequestMessage request, IHttpResponseMessage response);

        ICacheKey GetCacheKey(IHttpRequestMessage request);
    }
}
