/*
 * Opens the main UI in a user's session after a logon or unlock event. HandleSessionChange filters
 * by event type, by at least two hours since installation when that time is known, and by an
 * identity with a user in a non-zero session. HandleStartPage then waits up to 60 seconds for the
 * session to be ready and skips if the start page was shown within the last day. If a start page
 * type is available, it launches the UI as that user through cmd start.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.StartPage;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;
using System;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;

namespace Dalrotia.Spotlight.Service
{
    /// <summary>
    /// Handles session changes in order to automatically show the start page.
    /// </summary>
    [ExportEx(typeof(ISessionChangedHandler))]
    public class ShowStartPageHandler : ISessionChangedHandler
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly IImpersonate _impersonate;
        private readonly IStartPageLogic _startPageLogic;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowStartPageHandler>();

        public ShowStartPageHandler(ISettingsFactory settingsFactory, IImpersonate impersonate, IStartPageLogic startPageLogic, ISpotlightInstallationDate spotlightInstallationDate)
        {
            _settingsFactory = settingsFactory;
            _impersonate = impersonate;
            _startPageLogic = startPageLogic;
            _spotlightInstallationDate = spotlightInstallationDate;
        }

        public double Priority => 50;

        public void HandleSessionChange(SessionChangeReason reason, uint sessionId)
        {
            // Every other reason, such as lock or logoff, is logged and ignored.
            if (reason != SessionChangeReason.SessionUnlock && reason != SessionChangeReason.SessionLogon)
            {
                _logger.Information("Not showing any start page. Neither unlock nor logon event.");
                return;
            }

            // An unknown installation time makes TryGetValue fail, so the check passes. For
            // example, 90 minutes after installation stops here, while 3 hours continues.
            if (_spotlightInstallationDate.ElapsedTime.TryGetValue(out var timeSinceInstallation) && timeSinceInstallation < TimeSpan.FromHours(2))
            {
                _logger.Information("Not showing any start page. Too little time passed since installation {ElapsedTime}", timeSinceInstallation);
                return;
            }

            // Where turns an identity with no user SID, or session 0, into an empty value, so
            // Match takes the logging branch.
            _impersonate.GetIdentityFromSession(sessionId)
                .Where(windowsIdentity => windowsIdentity.User != null && sessionId != 0)
                .Match(
                    windowsIdentity => HandleStartPage(sessionId, windowsIdentity),
                    () => _logger.Information("Not showing any start page. Invalid Windows identity, user or session."));
        }

        private void HandleStartPage(uint sessionId, WindowsIdentity windowsIdentity)
        {
            // Gives up after 60 seconds without launching anything.
            if (!_impersonate.WaitSessionReady(sessionId, TimeSpan.FromSeconds(60)))
            {
                _logger.Warning("Not showing any start page. User session is not ready.");
                return;
            }

            // Settings are read for the session's user, so the one-day check below applies to each
            // user separately.
            var userSettings = _settingsFactory.GetUser(windowsIdentity);

            if (_startPageLogic.WasStartPageShownWithinTimeFrame(TimeSpan.FromDays(1), userSettings))
            {
                _logger.Information("Not showing any start page. It was shown recently");
                return;
            }

            // The start page type itself is not used; only whether one exists decides whether the
            // UI starts.
            _startPageLogic.GetStartPageType(userSettings)
                .Match(
                    _ =>
                    {
                        var rootPath = ProductDefinitions.MainUiPath;
                        _logger.Information("Showing start page, starting application {Path}.", rootPath);
                        // In cmd's start command, the empty quoted title lets the quoted UI path
                        // be taken as the program, which then receives /shownAtLogon.
                        _impersonate.StartInSessionAsUser(
                             Path.Combine(Environment.SystemDirectory, "cmd.exe"),
                             "/c start \"\" " + "\"" + rootPath + "\"" + " /shownAtLogon",
                             sessionId,
                             true);
                    },
                    () => _logger.Information("Not showing any start page. No start page type found."));
        }
    }
}
