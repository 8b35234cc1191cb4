/*
 * Decides once, at startup, whether to show the firewall welcome page. StartAsync first polls
 * IsUserLoggedIn through the condition awaiter until an active session exists; if that wait does
 * not succeed, it logs and stops. It then reads the active user's settings. Only when the
 * welcome-page logic approves those settings does it ask the UI launcher to show the page.
 */
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Utils;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Services
{
    using Common = Dalrotia.Spotlight.Common;

    [ExportEx(typeof(IManagedService))]
    public class FirewallWelcomePageStarter : IAsyncStartable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallWelcomePageStarter>(Common.Utils.Logging.Component.BackgroundProcess);

        private readonly IWelcomePageFirewallLogic _welcomePageFirewallLogic;
        private readonly IUiLauncher _uiLauncher;
        private readonly IImpersonate _impersonate;
        private readonly IConditionAwaiter _conditionAwaiter;
        private readonly ISettingsFactory _settingsFactory;

        public FirewallWelcomePageStarter(IWelcomePageFirewallLogic welcomePageFirewallLogic,
                                          IUiLauncher uiLauncher,
                                          IImpersonate impersonate,
                                          IConditionAwaiter conditionAwaiter,
                                          ISettingsFactory settingsFactory)
        {
            _welcomePageFirewallLogic = welcomePageFirewallLogic;
            _uiLauncher = uiLauncher;
            _impersonate = impersonate;
            _conditionAwaiter = conditionAwaiter;
            _settingsFactory = settingsFactory;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // we need to wait for the user to login in the OS before showing any UI messages
            var success = await _conditionAwaiter.AwaitAsync(IsUserLoggedIn, TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(1), cancellationToken);
            // A false result means no active session was seen within the limits passed above (15
            // and 1 minutes). The page is then skipped for this start, and this class does not try
            // again.
            if (!success)
            {
                _logger.Information("Skipping Firewall welcome page check. User is not logged in");
                return;
            }

            // When no active user's settings are available, MatchSome runs nothing and the method
            // ends without a log entry.
            _settingsFactory.GetCurrentActiveUser().MatchSome(
                settings =>
                {
                    if (!_welcomePageFirewallLogic.ShouldShowWelcomePage(settings))
                    {
                        _logger.Debug("Skipping Firewall welcome page. Conditions are not met");
                        return;
                    }

                    _logger.Debug("Showing Firewall welcome page");
                    _uiLauncher.ShowFirewallWelcomePage();
                });
        }

        private bool IsUserLoggedIn()
        {
            // A user counts as logged in as soon as an active session id is available.
            return _impersonate.GetActiveSessionId().HasValue();
        }

    }
}
