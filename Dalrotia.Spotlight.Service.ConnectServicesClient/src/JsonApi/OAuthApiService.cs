/*
 * Obtains OAuth tokens from the backend's "/v2/oauth" endpoint. Each public method builds an
 * OAuthRequest for one grant type and picks the token whose auth header authenticates the call. It
 * then hands both to GetTokenAsync, which POSTs the request and either validates the returned
 * token or turns the error into a typed exception. The client-credentials and refresh requests use
 * the factory's default token, and so does the custom-login request when no token is passed. The
 * authorization-code request uses the supplied temporary token.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Exceptions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Extensions;
using DryIocAttributes;
using JetBrains.Annotations;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
   [ExportEx(typeof(IOAuthApiService))]
   internal class OAuthApiService : ApiServiceBase, IOAuthApiService
   {
      /// <summary>
      /// Kept as a constant because ThrowException compares the request's grant type with it to
      /// detect failed refreshes.
      /// </summary>
      private const string GrantTypeRefresh = "refresh_token";

      private readonly IRestClient _restClient;
      private readonly IOAuthClientInfo _authClientInfo;
      private readonly IInitialOAuthTokenFactory _initialTokenFactory;


      [UsedImplicitly]
      public OAuthApiService(IRestClient restClient, IBackendConfiguration configuration, IOAuthClientInfo authClientInfo, IInitialOAuthTokenFactory initialTokenFactory)
         : base(configuration)
      {
         _restClient = restClient;
         _authClientInfo = authClientInfo;
         _initialTokenFactory = initialTokenFactory;
      }


      protected override string Path => "/v2/oauth";


      public Task<OAuthToken> GetTemporaryTokenAsync()
      {
         var request = new OAuthRequest
         {
            GrantType = "client_credentials",
            ClientId = _authClientInfo.ClientId
         };

         var tempToken = _initialTokenFactory.GetDefaultAuthToken();

         return GetTokenAsync(request, tempToken.ToAuthHeader());
      }


      /// <summary>
      ///    Obtain OAuth token based on the temporary <see cref="OAuthToken" />
      /// </summary>
      /// <param name="temporaryToken">The temporary token</param>
      /// <returns>The <see cref="OAuthToken" /></returns>
      public Task<OAuthToken> GetPermanentTokenAsync(OAuthToken temporaryToken)
      {
         var request = new OAuthRequest
         {
            GrantType = "authorization_code",
            ClientId = _authClientInfo.ClientId,
         };

         // Authenticates with the temporary token itself rather than the factory's default token.
         return GetTokenAsync(request, temporaryToken.ToAuthHeader());
      }


      public Task<OAuthToken> GetPermanentTokenAsync(string customLoginToken, string hardwareId, OAuthToken token = null)
      {
         var request = new OAuthRequest
         {
            GrantType = "cktok_login",
            Code = customLoginToken,
            HardwareId = hardwareId,
            ClientId = _authClientInfo.ClientId
         };

         // When no token is given, the request is authenticated with the factory's default token.
         var accessToken = token ?? _initialTokenFactory.GetDefaultAuthToken();

         return GetTokenAsync(request, accessToken.ToAuthHeader());
      }


      /// <summary>
      ///    Retrieves a new <see cref="OAuthToken" /> using a refresh token
      /// </summary>
      /// <param name="refreshToken">The <see cref="OAuthToken.RefreshToken" /> to use</param>
      /// <returns>A new <see cref="OAuthToken" /> instance</returns>
      public Task<OAuthToken> GetRefreshTokenAsync(string refreshToken)
      {
         var request = new OAuthRequest
         {
            GrantType = GrantTypeRefresh,
            RefreshToken = refreshToken,
            ClientId = _authClientInfo.ClientId
         };

         var tempToken = _initialTokenFactory.GetDefaultAuthToken();

         return GetTokenAsync(request, tempToken.ToAuthHeader());
      }


      private async Task<OAuthToken> GetTokenAsync(OAuthRequest request, AuthenticationHeaderValue authHeader)
      {
         // Sent to ServiceUri with POST; HttpCachingPolicy only reads the cache for GET and also
         // excludes paths containing "/oauth".
         var response = await _restClient.SendAsync<OAuthRequest, OAuthToken>(HttpMethod.Post, ServiceUri, request, authHeader);

         // Match routes success to ValidateToken and failure to ThrowException, so this method
         // either returns a token with a non-blank access token or throws.
         return response.Match(ValidateToken, err => ThrowException(request.GrantType, err));
      }


      private static OAuthToken ValidateToken(OAuthToken token)
      {
         if (string.IsNullOrWhiteSpace(token.AccessToken))
            throw new OAuthException("Failed to extract token");

         return token;
      }


      /// <summary>
      /// Declared to return OAuthToken only so that it fits Match's failure branch; every path
      /// throws. The checks run in order, so an invalid custom login token wins over the refresh
      /// case: a failed refresh that reports that flag still raises
      /// InvalidCustomLoginTokenException.
      /// </summary>
      private static OAuthToken ThrowException(string grantType, RestError err)
      {
         switch (err)
         {
            case OAuthError error:
               if (error.IsCustomLoginTokenInvalid)
                  throw new InvalidCustomLoginTokenException(error);

               if (grantType == GrantTypeRefresh)
                  throw new InvalidRefreshTokenException(err);

               throw new OAuthException(err);

            default:
               // Errors that are not an OAuthError, such as a plain JsonApiError, surface as
               // JsonApiException.
               throw new JsonApiException(err);
         }
      }
   }
}
