/*
 * Resolves absolute URIs for a service's dashboard and payment pages through secure API services,
 * and the login URL from the OAuth token result. API errors are logged as warnings and become
 * None. So does any string that does not parse as an absolute URI.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    [ExportEx(typeof(IOpenWebResourceUrlResolver))]
    public class OpenWebResourceUrlResolver : IOpenWebResourceUrlResolver
    {
        private readonly IOAuthTokenProvider _oauthTokenProvider;
        private readonly ISecureApiService<DashboardUrl> _dashboardUrlsService;
        private readonly ISecureApiService<PaymentUrl> _paymentUrlsService;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<OpenWebResourceUrlResolver>(Component.ConnectServices);

        public OpenWebResourceUrlResolver(IOAuthTokenProvider oauthTokenProvider,
            ISecureApiService<DashboardUrl> dashboardUrlsService,
            ISecureApiService<PaymentUrl> paymentUrlsService)
        {
            _oauthTokenProvider = oauthTokenProvider;
            _dashboardUrlsService = dashboardUrlsService;
            _paymentUrlsService = paymentUrlsService;
        }

        /// <summary>
        /// A missing data or attributes object yields a null URL, which ParseUrl turns into None
        /// with a warning.
        /// </summary>
        public async Task<Maybe<Uri>> ResolveDashboardUrlAsync(string serviceId)
        {
            // Filters by service id; the dashboard query string begins with '?', as does the payment
            // one.
            return (await _dashboardUrlsService.GetAsync($"?filter[app.service]={serviceId}"))
                .Match(
                    result => ParseUrl(result.Data?.Attributes?.Url),
                    error =>
                    {
                        _logger.Warning("Uanble to resolve dashboard url: '{Error}'", error);
                        return Maybe.None;
                    });
        }

        public async Task<Maybe<Uri>> ResolvePaymentUrlAsync(string serviceId)
        {
            // The payment query is also scoped to app. An empty result list gives None, and when
            // several URLs match, only the first is used.
            return (await _paymentUrlsService.GetAllAsync($"?filter[app.service]={serviceId}&filter[scope]=app"))
                .Match(
                    result => result.Data.FirstOrNone().Select(url => ParseUrl(url.Attributes?.Url)),
                    error =>
                    {
                        _logger.Warning("Unable to resolve payment urls: '{Error}'", error);
                        return Maybe.None;
                    });
        }

        public async Task<Maybe<Uri>> ResolveLoginUrlAsync()
        {
            // Exceptions from the token provider are not caught here and reach the caller.
            var oAuthResult = await _oauthTokenProvider.GetTokenAsync();
            return ParseUrl(oAuthResult.LoginUrl);
        }

        private Maybe<Uri> ParseUrl(string uriString)
        {
            // Null, relative or malformed strings fail TryCreate; a relative path such as "/pay"
            // therefore gives None and logs a warning.
            if (Uri.TryCreate(uriString, UriKind.Absolute, out var result))
            {
                return result;
            }
            _logger.Warning("Unable to parse uri {Url}", uriString);
            return Maybe.None;
        }
    }
}
