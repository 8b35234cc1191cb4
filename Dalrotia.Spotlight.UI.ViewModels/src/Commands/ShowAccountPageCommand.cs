/*
 * Opens the web dashboard's account area in the default browser, on the tab named by the command
 * parameter. ExecuteAsync first records a button-click telemetry event. It then maps the parameter
 * to a dashboard path through GetSection and asks the URL service for the full URI. It either
 * opens that URI or logs a warning when none comes back.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(IAppCommand), IfAlreadyExported.AppendNotKeyed)]
    public class ShowAccountPageCommand : IAppCommand
    {
        /// <summary>
        /// Query parameter name added to the URI only for the plans tab.
        /// </summary>
        private const string CwRefCodeParameterName = "cw_ref_code";
        private readonly IDashboardUrlService _urlService;
        private readonly IDefaultBrowserLauncher _browserLauncher;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowAccountPageCommand>(Component.UI);

        public ShowAccountPageCommand(
            ITelemetryServiceClient telemetryService,
            IDashboardUrlService urlService,
            IDefaultBrowserLauncher browserLauncher)
        {
            _urlService = urlService;
            _browserLauncher = browserLauncher;
            _telemetryService = telemetryService;
        }

        public string Name => nameof(ShowAccountPageCommand);

        public async Task ExecuteAsync(string parameter)
        {
            // Telemetry is sent before the URL lookup, so the click is recorded even when no URI
            // is produced.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs() { ButtonName = "window_user_account" });

            (await _urlService.GetDashboardUrlAsync(GetSection(parameter))).Match(uri =>
            {
                // Append the referral code when the Plans tab is requested.
                if ("plans-tab".Equals(parameter))
                {
                    uri = uri.AppendQueryParam(CwRefCodeParameterName, "spotlight");
                }

                // The log runs after the query parameter is appended, so it shows the exact URI
                // passed to the browser.
                _logger.Verbose("Opening my account url: {Uri}", uri);
                _browserLauncher.Open(uri);

            }, () => _logger.Warning("Cannot open my account url."));
        }

        private static string GetSection(string parameter)
        {
            // Matching is exact and case-sensitive, and null, empty or unknown values fall to the
            // default branch. For example "foo" yields "/dashboard/my-account/tabs/profile", the
            // same path as "profile-tab".
            switch (parameter)
            {
                case "profile-tab":
                    return "/dashboard/my-account/tabs/profile";
                case "devices-tab":
                    return "/dashboard/devices";
                case "plans-tab":
                    return "/dashboard/subscriptions/tabs/plans";
                default:
                    return "/dashboard/my-account/tabs/profile";
            }
        }
    }
}
