/*
 * Decides when to tell the user that their IP address is visible because the VPN is off. The VPN
 * service host reports refreshed addresses, which are stored. A session logon or unlock starts a
 * ten-minute timer once the installation is old enough and the message was not shown in the last
 * week. Each tick checks that the VPN is disconnected and a browser is running. It then publishes
 * a "vpn_ip_exposed" trigger carrying the masked stored address, records the time in the user's
 * settings and stops the timer; any other session change also stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Services.Vpn;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(ISessionChangedHandler))]
    internal sealed class IpExposedDetector : ISessionChangedHandler
    {
        /// <summary>
        /// Installs younger than this, or with no known installation date, never start the timer.
        /// </summary>
        private static readonly TimeSpan RequiredTimeSinceInstallation = TimeSpan.FromDays(45);
        private static readonly TimeSpan RequiredTimeSinceLastShown = TimeSpan.FromDays(7);

        private readonly ILogger _logger = LoggerFactory.GetLogger<IpExposedDetector>(Component.Vpn);
        private readonly ISpotlightInstallationDate _installationDate;
        private readonly ISettingsFactory _settingsFactory;
        private readonly IPeriodicTimer _periodicTimer;
        private readonly IVpnConnectionStatusProvider _vpnConnectionStatusProvider;
        private readonly IRunningBrowsers _runningBrowsers;
        private readonly IClock _clock;
        private readonly IVpnNcpNotificationStrategy _vpnNcpNotificationStrategy;
        private readonly IExposedIpAddressStorage _exposedIpAddressStorage;

        public IpExposedDetector(IPeriodicTimer periodicTimer,
                                 ISpotlightInstallationDate installationDate,
                                 ISettingsFactory settingsFactory,
                                 IVpnConnectionStatusProvider vpnConnectionStatusProvider,
                                 IRunningBrowsers runningBrowsers,
                                 IClock clock,
                                 IVpnNcpNotificationStrategy vpnNcpNotificationStrategy,
                                 IVpnServiceHost vpnServiceHost,
                                 IExposedIpAddressStorage exposedIpAddressStorage)
        {
            _periodicTimer = periodicTimer;
            _installationDate = installationDate;
            _settingsFactory = settingsFactory;
            _vpnConnectionStatusProvider = vpnConnectionStatusProvider;
            _runningBrowsers = runningBrowsers;
            _clock = clock;
            _vpnNcpNotificationStrategy = vpnNcpNotificationStrategy;
            _exposedIpAddressStorage = exposedIpAddressStorage;

            // The IpRefreshed handler is attached before RefreshIp is requested, so an address
            // reported for this request can be stored.
            vpnServiceHost.IpRefreshed += OnIpRefreshed;
            _periodicTimer.Elapsed += OnTimerElapsed;

            vpnServiceHost.RefreshIp();
        }

        public double Priority => 1000;

        public void HandleSessionChange(SessionChangeReason reason, uint sessionId)
        {
            // Only logon and unlock may start the timer; lock, logoff and every other reason stop
            // it, so no ticks run after the session is locked or logged off.
            if (reason == SessionChangeReason.SessionUnlock || reason == SessionChangeReason.SessionLogon)
            {
                if (ShouldEvaluate() && !_periodicTimer.IsRunning)
                {
                    _logger.Debug("Starting Timer.");
                    _periodicTimer.Start(TimeSpan.FromMinutes(10));
                }
            }
            else
            {
                _logger.Debug("Stopping Timer.");
                _periodicTimer.Stop();
            }
        }

        private bool ShouldEvaluate()
        {
            // A missing installation date maps to TimeSpan.MinValue, which is below 45 days, so
            // evaluation is refused.
            if (_installationDate.ElapsedTime.ValueOr(TimeSpan.MinValue) < RequiredTimeSinceInstallation)
            {
                return false;
            }

            // When no user is active or the setting was never written, DateTime.MinValue is used
            // and the difference is far above seven days, so the message is allowed. After a write
            // at noon, it is allowed again from noon seven days later.
            var timeSinceLastShown = _clock.UtcNow
                - _settingsFactory.GetCurrentActiveUser()
                    .Select(userSettings => userSettings.Read(SettingsSections.Ncp_IpExposed, "IpExposedMessageShown", DateTime.MinValue))
                    .ValueOr(DateTime.MinValue);

            return timeSinceLastShown >= RequiredTimeSinceLastShown;
        }

        private void OnTimerElapsed(object sender, EventArgs e)
        {
            // These conditions are rechecked on every tick because the VPN state and the running
            // browsers can change while the timer runs.
            if (!ShouldShow())
            {
                _logger.Debug($"Skipping Ip Exposed Message - Conditions not met");
                return;
            }

            _exposedIpAddressStorage.Get().Match(
                ipAddress =>
                {
                    _logger.Debug("Trigger Ip Exposed Message");

                    // The shown time is written before publishing; ShouldEvaluate reads it later
                    // to enforce the seven-day gap.
                    _settingsFactory.GetCurrentActiveUser()
                        .MatchSome(
                            userSettings => userSettings.Write(
                                SettingsSections.Ncp_IpExposed,
                                "IpExposedMessageShown",
                                _clock.UtcNow));

                    // The payload carries only the masked address, never the full one.
                    _vpnNcpNotificationStrategy.Publish(Trigger.Create("vpn_ip_exposed",
                        new Dictionary<string, string>()
                        {
                            { "ip_address", ipAddress.ToMaskedString() },
                        }));
                    // Stopping here means at most one message per started timer; the next logon or
                    // unlock decides again.
                    _periodicTimer.Stop();
                },
                () =>
                {
                    _logger.Debug($"Skipping Ip Exposed Message - no valid Ip Address to show");
                });
        }

        private bool ShouldShow()
        {
            var isVpnDisconnected = _vpnConnectionStatusProvider.GetStatus() == VpnConnectionStatus.NotConnected;

            return isVpnDisconnected && _runningBrowsers.IsAnyBrowserRunning();
        }

        /// <summary>
        /// A missing IpData gives a null string, which fails to parse. IPv6 or unparsable values
        /// are also dropped, leaving the last stored IPv4 address in place.
        /// </summary>
        private void OnIpRefreshed(object sender, VpnIpEventArgs e)
        {
            ExposedIpAddress.TryCreate(e.IpData?.Ip).MatchSome(ipAddress =>
            {
                _logger.Debug("Masked ip is: {Ip}", ipAddress.ToMaskedString());
                _exposedIpAddressStorage.Persist(ipAddress);
            });
        }
    }
}
