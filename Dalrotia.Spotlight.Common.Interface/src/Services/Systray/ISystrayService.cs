/*
 * Defines the calls the systray makes on its backing service. Events push status changes, game
 * booster engine state and system agent data. Methods read status or configuration and request
 * actions such as scans, protection, VPN and game booster changes, each returning a response
 * object.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public interface ISystrayService
	{
		event EventHandler<SystrayStatusChangedArgs> StatusChanged;

		event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;

		event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;

		SystrayStatusResponse GetStatus();

		DefaultResponse StartMainUi();

		DefaultResponse StartInbox();

		DefaultResponse InstallAntivirus();

		DefaultResponse ManageAntivirus();

		DefaultResponse UpdateAntivirus();

		DefaultResponse RunScan(RunScanRequestArgs args);

		DefaultResponse EnableRealTimeProtection();

		DefaultResponse SnoozeRealTimeProtection(SnoozeRealTimeProtectionRequestArgs args);

		DefaultResponse ConnectVpn();

		DefaultResponse DisconnectVpn();

		DefaultResponse RegisterUser();

        DefaultResponse TurnOnGameBooster();

        DefaultResponse TurnOffGameBooster();

        DefaultResponse SendTelemetryEvent(TrackingEventArgs args);

        DefaultResponse NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args);

        /// <summary>
        /// Takes the same GameBoosterNotifyAgentArgs type that ReceivedSystemAgentData carries, so
        /// agent data has one shape in both directions.
        /// </summary>
        DefaultResponse SendUserAgentData(GameBoosterNotifyAgentArgs args);

		UserActivityConfigurationResponse GetConfiguration();

		DefaultResponse SendUserActivityInfo(UserActivityInfoArgs args);
	}
}
