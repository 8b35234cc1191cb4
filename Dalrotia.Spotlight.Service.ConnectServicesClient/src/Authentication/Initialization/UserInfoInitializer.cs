/*
 * Sends one create request for the signed-in user through a secure API service bound to the given
 * token. The request carries the product language and the current UTC time as the GDPR consent
 * stamp. An error result becomes a JsonApiException that propagates to the caller.
 */
using System.Globalization;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.Core.Language;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization
{
    /// <summary>
    /// Creates the backend user record right after sign-in.
    /// </summary>
    [ExportEx(typeof(IUserInfoInitializer))]
    internal class UserInfoInitializer : IUserInfoInitializer
    {
        private readonly ISecureApiServiceFactory _apiServiceFactory;
        private readonly ILanguage _language;
        /// <summary>
        /// Source of the consent timestamp; its UtcNow is read once per create.
        /// </summary>
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UserInfoInitializer>();

        public UserInfoInitializer(ISecureApiServiceFactory apiServiceFactory, ILanguage language, IClock clock)
        {
            _apiServiceFactory = apiServiceFactory;
            _language = language;
            _clock = clock;
        }

        /// <summary>
        /// Nothing is caught here, so network or API failures reach the sign-in caller.
        /// </summary>
        public async Task InitializeNewUserAsync(OAuthToken token)
        {
            // The product culture decides the language, not the operating system culture.
            var language = _language.GetProductCulture().GetShortLanguageForBackend();
            // Invariant culture keeps ':' as the time separator next to the literal T and Z, so
            // 14:05:09 UTC is sent as ...T14:05:09Z whatever the machine culture.
            var result = await _apiServiceFactory.CreateForFixedToken<User>(token)
                .CreateAsync(new User
                {
                    Language = language,
                    GdprConsent = _clock.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)
                });

            // A failed create throws, so the debug line below runs only on success.
            result.ThrowOnError(err => new JsonApiException("Failed to create user", err));
            _logger.Debug("Create user successful.");
        }
    }
}
