/*
 * Wraps another invoker with response caching governed by a policy. Requests the policy won't read
 * from cache go straight to the inner invoker. Other requests go through the caching pipeline
 * under the policy's key, with the inner invoker as the update function. The body and expiry are
 * stored only when the policy allows writing the response.
 */
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching
{
    public class CachingHttpMessageInvoker : IHttpMessageInvoker
    {
        private readonly IHttpMessageInvoker _invoker;
        private readonly ICachingPipeline<CachedPayload> _responseCachingPipeline;
        private readonly IHttpCachingPolicy _cachingPolicy;

        public CachingHttpMessageInvoker(IHttpMessageInvoker invoker,
            ICachingPipeline<CachedPayload> responseCachingPipeline,
            IHttpCachingPolicy cachingPolicy)
        {
            _invoker = invoker;
            _responseCachingPipeline = responseCachingPipeline;
            _cachingPolicy = cachingPolicy;
        }

        public async Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!_cachingPolicy.ShouldReadFromCache(request))
            {
                return await _invoker.SendAsync(request, cancellationToken);
            }

            // This is set only when the pipeline ran the update function. On that path the caller
            // gets the live response rather than one rebuilt from the stored body.
            IHttpResponseMessage rawResult = null;

            Maybe<CachedPayload> retrievedValue = await _responseCachingPipeline.GetOrUpdateAsync(_cachingPolicy.GetCacheKey(request), async (_) =>
            {
                rawResult = await _invoker.SendAsync(request, cancellationToken);
                return await ConvertToCachedPayloadAsync(request, rawResult);
            });

            // When rawResult is null, the cached value is wrapped in a CachedResponse. The method
            // throws when the pipeline returned nothing without having called the inner invoker.
            return rawResult ?? retrievedValue.Select(val => new CachedResponse(val.Value)).ValueOrThrow(() => new System.InvalidOperationException("Failed to retrieve the http response"));
        }

        private async Task<Maybe<CachedPayload>> ConvertToCachedPayloadAsync(IHttpRequestMessage request, IHttpResponseMessage response)
        {
            // Returning None keeps the response out of the cache, but the caller still receives it
            // through rawResult.
            if (!_cachingPolicy.ShouldWriteToCache(response))
            {
                return Maybe.None;
            }

            return new CachedPayload
            {
                Value = await response.GetContentAsStringAsync(),
                ExpiresIn = _cachingPolicy.GetExpirationTimeout(request, response)
            };
        }
    }
}
