using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Http;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    /// <summary>
    /// Reads the user's identity assistant products from the status endpoint of the identity API
    /// that the Backend feature setting selects.
    /// </summary>
    [ExportEx(typeof(IIdentityAssistantStatus))]
    internal sealed class IdentityAssistantStatus : UriFactory, IIdentityAssistantStatus
    {
        private const string StatusPath = "/status";

        private readonly HttpClient _httpClient;
        private readonly IAccessToken _accessToken;
        private readonly IIdentityAssistantProductsFactory _productsFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantStatus>();
        private IReadOnlyList<IIdentityAssistantProduct> _products;

        public IdentityAssistantStatus(IGlobalSettings settings,
                                       IHttpClientFactory httpClientFactory,
                                       IAccessToken accessToken,
                                       IIdentityAssistantProductsFactory productsFactory)
            : base(settings)
        {
            _httpClient = httpClientFactory.Create();
            _accessToken = accessToken;
            _productsFactory = productsFactory;
        }

        public IReadOnlyList<IIdentityAssistantProduct> Products
        {
            get
            {
                if (_products == null)
                {
                    RefreshAsync().GetAwaiter().GetResult();
                }

                return _products ?? Array.Empty<IIdentityAssistantProduct>();
            }
        }

        public async Task RefreshAsync()
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, new Uri(Environment + StatusPath));
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await _accessToken.GetAsync());
                var response = await _httpClient.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.Warning("Identity assistant status: {StatusCode}", response.StatusCode);
                    return;
                }

                _productsFactory.Create(await response.Content.ReadAsStringAsync())
                    .MatchSome(products => _products = products);
                _logger.Verbose("Identity assistant products: {Products}", _products);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to read the identity assistant status");
            }
        }
    }
}
