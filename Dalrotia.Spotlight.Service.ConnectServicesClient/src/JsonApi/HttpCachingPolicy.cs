/*
 * Decides how backend HTTP responses are cached. It builds cache keys, allows reads only for GET
 * requests outside excluded routes, allows writes only for successful responses whose cache
 * headers permit storing, and derives expiry times from max-age. It also acts as the expiration
 * policy for CachedPayload values, using each payload's own ExpiresIn and no stale period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Dalrotia.Acp.Caching.Headers;
using Dalrotia.Acp.Extensions;

using Dalrotia.Functional;

using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching;

using DryIocAttributes;

using JetBrains.Annotations;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   [ExportEx(typeof(IHttpCachingPolicy))]
   [ExportEx(typeof(ICacheExpirationPolicy<CachedPayload>))]
   internal class HttpCachingPolicy : IHttpCachingPolicy, ICacheExpirationPolicy<CachedPayload>
   {
      private readonly IBackendConfiguration _backendConfiguration;

      /// <summary>
      /// Matched as substrings of the request path, so "/v2/oauth" and any path containing "/ping"
      /// are never read from cache.
      /// </summary>
      private readonly string[] _excludedRoutes =
      {
         "/oauth",
         "/ping"
      };


      public HttpCachingPolicy(IBackendConfiguration backendConfiguration)
      {
         _backendConfiguration = backendConfiguration;
      }


      /// <summary>
      /// Requests to the backend host are keyed by path and query only, e.g. "/v2/licenses?page=2";
      /// requests to other hosts keep the full absolute URI.
      /// </summary>
      public ICacheKey GetCacheKey(IHttpRequestMessage request)
      {
         return new CacheKey(_backendConfiguration.BaseUri.HasSameHostWith(request.RequestUri)
                                ? $"{request.RequestUri.PathAndQuery}"
                                : request.RequestUri.AbsoluteUri);
      }


      /// <remarks>
      ///    Only <c>GET</c> without <c>Cache-Control: no-cache</c> header are allowed to read the cache
      /// </remarks>
      public bool ShouldReadFromCache(IHttpRequestMessage request)
      {
         if (HttpMethod.Get.Equals(request.Method) && request.Headers?.CacheControl?.NoCache != true)
            return !_excludedRoutes.Any(exclusion => request.RequestUri.AbsolutePath.Contains(exclusion));

         return false;
      }


      public bool ShouldWriteToCache(IHttpResponseMessage response)
      {
         if (!response.StatusCode.IsSuccess())
            return false;

         var cacheHeader = response.Headers?.GetCombinedCacheHeader();

         if (cacheHeader is null)
            return true;

         if (cacheHeader.NoCache)
            return false;

         // A missing max-age counts as TimeSpan.MaxValue, so the response is cached; a max-age of
         // 0 returns false.
         return cacheHeader.MaxAge.GetValueOrDefault(TimeSpan.MaxValue) > TimeSpan.Zero;
      }


      public TimeSpan? GetExpirationTimeout([NotNull] IHttpRequestMessage request, IHttpResponseMessage response)
      {
         // Falls back to 15 minutes when there are no headers, no cache header or no max-age.
         return response.Headers?.GetCombinedCacheHeader()?.MaxAge ?? TimeSpan.FromMinutes(15);
      }


      public Maybe<TimeSpan> GetExpirationTimeout(CachedPayload value)
      {
         return value.ExpiresIn.AsMaybe();
      }


      public Maybe<TimeSpan> GetStaleExpirationTimeout()
      {
         return Maybe.None;
      }
   }
}
