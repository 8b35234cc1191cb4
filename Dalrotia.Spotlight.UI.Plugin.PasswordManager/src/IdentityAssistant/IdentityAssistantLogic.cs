/*
 * Turns the identity assistant service client into the decisions the UI needs: availability, paid
 * license, tile action, and opening the web dashboard. Availability requires both the
 * IntegratedIdentityAssistant product feature and service support. The license and tile action
 * checks fall back to false and to the default TileAction when the response is not Success, and
 * log a warning. The dashboard path from the service becomes a URL through the dashboard URL
 * service and is opened by the product URL manager.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIdentityAssistantLogic))]
    public class IdentityAssistantLogic : IIdentityAssistantLogic
    {
        /// <summary>
        /// The fallback dashboard path, used when the service call fails or returns a blank path.
        /// </summary>
        private const string DashboardDefaultSection = "/dashboard/identity-assistant/tabs/dwm";

        private readonly IIdentityAssistantServiceClient _identityAssistantService;
        private readonly IDashboardUrlService _urlService;
        private readonly IProductUrlManager _productUrlManager;
        private readonly IReadOnlyProductFeatureSet _featureSet;

        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantLogic>();

        public IdentityAssistantLogic(IIdentityAssistantServiceClient identityAssistantService,
            IDashboardUrlService dashboardUrlService, IProductUrlManager productUrlManager,
            IReadOnlyProductFeatureSet featureSet)
        {
            _identityAssistantService = identityAssistantService;
            _urlService = dashboardUrlService;
            _productUrlManager = productUrlManager;
            _featureSet = featureSet;
        }

        public bool IsAvailable()
        {
            // A missing feature entry reads as false. The service is asked only when the feature
            // is present, and only the Data of its response is read.
            var isAvailable = _featureSet.Contains("IntegratedIdentityAssistant").GetValueOrDefault() &&
                              _identityAssistantService.IsSupported().Data;

            _logger.Debug("Is available: {IsAvailable}", isAvailable);

            return isAvailable;
        }

        public bool HasLicense()
        {
            var licenseResponse = _identityAssistantService.GetLicense();

            if (licenseResponse.Response != EResponse.Success)
            {
                _logger.Warning("No main license available");

                return false;
            }

            var license = licenseResponse.Data;
            _logger.Debug("License: {License}", license);

            // Every license value other than Paid, including any other successfully returned
            // value, gives false.
            return license == IdentityAssistLicense.Paid;
        }

        public TileAction GetTileAction()
        {
            var tileActionResponse = _identityAssistantService.GetTileAction();

            if (tileActionResponse.Response != EResponse.Success)
            {
                _logger.Warning("No tile action available");

                // On failure the enum's default value is returned instead of the response data.
                return default(TileAction);
            }

            _logger.Debug("Tile action: {TileAction}", tileActionResponse.Data);

            return tileActionResponse.Data;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it. Control returns to them at the
        /// first await, and the URL is opened after that.
        /// </summary>
        public async void OpenWebDashboard()
        {
            var response = _identityAssistantService.GetDashboardPath();

            // An empty or whitespace-only path is treated like a failed call, so a path of " "
            // yields the default section. The URL is opened only when the URL service yields a
            // value.
            var path = response.Response != EResponse.Success || string.IsNullOrWhiteSpace(response.Data)
                ? DashboardDefaultSection
                : response.Data;

            (await _urlService.GetDashboardUrlAsync(path))
                .MatchSome(uri => _productUrlManager.OpenCustom(uri));
        }
    }
}
