/*
 * Opens the support page for Pro licenses and sends every other user to the upsell flow. A
 * telemetry click is recorded first, then the main license is read. Without a Pro license, the
 * upsell flow runs from the main-menu source and the command stops. With one, it asks the
 * dashboard URL service for a logged-in support URL and opens it in the default browser. If no URL
 * comes back, it falls back to the product URL manager's support page.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;
using Serilog;
using System;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand))]
    public class ShowSupportPageCommand : IAppCommand
    {
        private readonly IDashboardUrlService _urlService;
        private readonly IDefaultBrowserLauncher _browserLauncher;
        private readonly IProductUrlManager _productUrlManager;
        private readonly IUpsellFlow _upsellFlow;
        private readonly ILicenseServiceClient _lic;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowSupportPageCommand>(Component.SystemTray);
        private readonly ITelemetryServiceClient _telemetryService;

        public ShowSupportPageCommand(ITelemetryServiceClient telemetryService, IDashboardUrlService urlService, IDefaultBrowserLauncher browserLauncher, IProductUrlManager productUrlManager, IUpsellFlow upsellFlow, ILicenseServiceClient lic)
        {
            _urlService = urlService;
            _browserLauncher = browserLauncher;
            _productUrlManager = productUrlManager;
            _upsellFlow = upsellFlow;
            _lic = lic;
            _telemetryService = telemetryService;
        }

        public string Name => nameof(ShowSupportPageCommand);

        public async Task ExecuteAsync(string parameter)
        {
            // The click is recorded before the license check, so invocations that end in the
            // upsell flow are counted too.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs{ButtonName = "window_support"});

            var mainLicenseResponse = _lic.GetMainLicense();
            // A null response or a null License gives a null bool?, and GetValueOrDefault turns
            // that into false, so missing license data is handled like a non-Pro license.
            var isProLicense = mainLicenseResponse?.License?.IsPro();
            if (!(isProLicense.GetValueOrDefault()))
            {
                await _upsellFlow.RunAsync(UrlSource.MainMenu);
                return;
            }

            _logger.Verbose("Opening support url");

            var url = await _urlService.GetDashboardUrlAsync("/dashboard/support");

            // The first delegate opens the logged-in URL. The second runs when the service
            // returned no URL.
            url.Match(
                uri => _browserLauncher.Open(uri),
                () =>
                {
                    _logger.Warning("Could not log in to support url. Forwarding to non-logged-in page.");
                    _productUrlManager.OpenSupport();
                });
        }
    }
}
