/*
 * Builds a caching pipeline for CachedPayload items, governed by the expiration policy passed in.
 */
using Dalrotia.Spotlight.Common.Utils.Caching;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching
{
    internal interface ICachedPayloadPipelineFactory
    {
        ICachingPipeline<CachedPayload> Create(ICacheExpirationPolicy<CachedPayload> expirationPolicy);
    }
}
