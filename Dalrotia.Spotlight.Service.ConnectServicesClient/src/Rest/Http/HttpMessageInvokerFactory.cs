/*
 * Builds the HTTP sending pipeline. A request passes first through the caching invoker, then the
 * logging invoker, then the per-host failsafe delay, and finally the HttpClient wrapper that does
 * the network call. The caching pipeline is built once in the constructor from the injected
 * expiration policy. Each Create call wraps a new HttpClient in that chain.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Logging;
using DryIocAttributes;
using System.Net.Http;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    internal class HttpMessageInvokerFactory
    {
        private readonly IHttpRequestSerializer _requestSerializer;
        private readonly IHttpResponseSerializer _responseSerializer;
        private readonly ICachingPipeline<CachedPayload> _cachingPipeline;
        private readonly IHttpCachingPolicy _cachingPolicy;
        private readonly IWebRequestDelayFactory _delayAwaiterFactory;
        private readonly IGlobalSettings _globalSettings;

        public HttpMessageInvokerFactory(
            IHttpRequestSerializer requestSerializer,
            IHttpResponseSerializer responseSerializer,
            ICachedPayloadPipelineFactory cachingPipelineFactory,
            IHttpCachingPolicy cachingPolicy,
            ICacheExpirationPolicy<CachedPayload> expirationPolicy,
            IWebRequestDelayFactory delayAwaiterFactory,
            IGlobalSettings globalSettings)
        {
            _requestSerializer = requestSerializer;
            _responseSerializer = responseSerializer;
            // One caching pipeline is created per factory instance and is shared by every invoker
            // this factory creates.
            _cachingPipeline = cachingPipelineFactory.Create(expirationPolicy);
            _cachingPolicy = cachingPolicy;
            _delayAwaiterFactory = delayAwaiterFactory;
            _globalSettings = globalSettings;
        }

        /// <summary>
        /// Create is itself exported as an IHttpMessageInvoker provider, so resolving an invoker
        /// runs this method.
        /// </summary>
        [ExportEx(typeof(IHttpMessageInvoker), IfAlreadyExported.AppendNotKeyed)]
        public IHttpMessageInvoker Create()
        {
            var httpClient = new HttpClient();
            // The timeout is read in seconds from the Backend section. When the setting is absent,
            // the HttpClient default timeout stays in effect.
            _globalSettings.Read<int>(SettingsSections.Backend, "HttpRequestTimeoutSeconds").MatchSome(timeout => httpClient.Timeout = System.TimeSpan.FromSeconds(timeout));

            // The order of the layers matters. The failsafe delay sits innermost, so it applies
            // only to requests that the outer layers pass on.
            return new CachingHttpMessageInvoker(new LoggingHttpMessageInvoker(
                new FailsafeHttpMessageInvoker(new HttpMessageInvokerWrapper(httpClient), _delayAwaiterFactory),
                _requestSerializer,
                _responseSerializer), _cachingPipeline, _cachingPolicy);
        }
    }
}
