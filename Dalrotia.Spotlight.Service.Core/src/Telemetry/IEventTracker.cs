/*
 * Declares the telemetry event tracker. It has a general TrackEvent that takes an event name and
 * an optional property dictionary, and one method for each kind of product event. The methods
 * cover areas such as scanning, in-product messages, components, drivers, antivirus, VPN,
 * optimizer, software updater, game booster, services and EpSdk. Several methods take an optional
 * ApplicationState that defaults to null. The tracker is IDisposable, so whoever owns it disposes
 * it when tracking ends.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.ServiceWorker;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Service.Core.Installer;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using System.ServiceProcess;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    public interface IEventTracker : IDisposable
    {
        /// <summary>
        /// The overload with only a name carries no properties. The second overload adds a mutable
        /// Dictionary of properties and an optional application state.
        /// </summary>
        void TrackEvent(string eventName);
        void TrackEvent(string eventName, Dictionary<string, object> eventProperties, ApplicationState? appState = null);
        /// <summary>
        /// These calls pass their data only as read-only parameter dictionaries, unlike TrackEvent,
        /// which takes a Dictionary.
        /// </summary>
        void SettingChanged(IReadOnlyDictionary<string, object> parameters);
        void Install(IReadOnlyDictionary<string, object> parameters);
        void Uninstall(IReadOnlyDictionary<string, object> parameters);
        void UpdateConsolidated(IReadOnlyDictionary<string, object> parameters);
        void Heartbeat(IReadOnlyDictionary<string, object> parameters);

        /// <summary>
        /// Smart scan start and stop are separate calls. Stop carries the result, the source,
        /// detailed statistics, the error messages and an optional duration. It also carries the
        /// outdated software names and whether an antivirus update was in progress.
        /// </summary>
        void SmartScanStart(string source);
        void SmartScanStop(OperationResult result, string source, DetailedScanStatistics statistics, IEnumerable<string> errorMessages, TimeSpan? scanDuration, IEnumerable<string> outdatedSoftware, bool avUpdateInProgress);
        /// <summary>
        /// Background scans have start, stop and cancel calls. Cancel passes only the optional
        /// duration, while stop also passes the result, detailed statistics and error messages.
        /// </summary>
        void BackgroundScanStart();
        void BackgroundScanStop(OperationResult result, DetailedScanStatistics statistics, IEnumerable<string> errorMessages, TimeSpan? scanDuration);
        void BackgroundScanCancel(TimeSpan? scanDuration);
        /// <summary>
        /// Reports fixed issues with plain ScanStatistics instead of the detailed kind. It also
        /// passes whether a restart is required and an optional fix time.
        /// </summary>
        void SmartScanIssuesFixed(OperationResult result, string source, ScanStatistics statistics, bool restartRequired, TimeSpan? fixTime);
        /// <summary>
        /// The application state is optional and defaults to null here, as it does on TrackEvent,
        /// ShowScreen, ShowBanner and Error.
        /// </summary>
        void AppOpened(string source, string sourceVariant, string action, ApplicationState? appState = null);
        void PurchaseClick(IReadOnlyDictionary<string, object> parameters);
        void PurchaseScreens(IReadOnlyDictionary<string, object> parameters);
        void ButtonClick(string buttonName);
        /// <summary>
        /// Also passes the state the toggle button was switched to.
        /// </summary>
        void ToggleButtonClick(string buttonName, ToggleButtonState newState);
        void ShowScreen(string viewKey, string variation, ShowScreenSource source, ApplicationState? appState = null);
        void ShowPopup(string popup);
        void ShowBanner(string banner, ApplicationState? appState = null);
        /// <summary>
        /// Each in-product message method takes the InProductMessage. The clicked call also passes
        /// the command, and the skipped call passes a SkipReason.
        /// </summary>
        void InProductMessageClicked(InProductMessage message, string command);
        void InProductMessageShown(InProductMessage message);
        void InProductMessageSkipped(InProductMessage message, SkipReason skipReason);
        void InProductMessageSuppressed(InProductMessage message);
        void InProductMessageReady(InProductMessage message);
        void InProductMessageEnqueued(InProductMessage message);
        void InProductMessageEventSent(InProductMessage message);
        void CloseUi(string viewKey);
        /// <summary>
        /// Error takes a component, a message and the exception. UnhandledError takes an
        /// IEventReport and its source instead.
        /// </summary>
        void Error(string component, string message, Exception exception, ApplicationState? appState = null);
        void UnhandledError(IEventReport report, string source);
        /// <summary>
        /// Passes how many items were deleted and the name of the shredder algorithm used.
        /// </summary>
        void FileShredderUse(int itemsDeleted, string shredderAlgorithm);
        void PopupButtonClick(string popup, string buttonName, string dropDownChoice);
        /// <summary>
        /// Component download and install each have a start call and an end call with the same
        /// InstallationInfo. The end calls add a success flag and error text, and install end also
        /// adds an exit code.
        /// </summary>
        void ComponentDownloadStart(InstallationInfo installationInfo);
        void ComponentDownloadEnd(InstallationInfo installationInfo, bool isSuccessfull, string error);
        void ComponentInstallStart(InstallationInfo installationInfo);
        void ComponentInstallEnd(InstallationInfo installationInfo, bool isSuccessfull, int exitCode, string error);
        /// <summary>
        /// Driver products are passed as lists of string-to-string dictionaries. resType defaults
        /// to "success" only on the scan call; the update result call requires it.
        /// </summary>
        void DriverUpdaterScan(int outdated_count, IReadOnlyList<IReadOnlyDictionary<string, string>> products, string resType = "success");
        void DriverUpdaterScanStart();
        /// <summary>
        /// Passes how many drivers were requested and whether all of them were to be updated.
        /// </summary>
        void DriverUpdaterUpdateRequested(int drivers_count, bool isUpdateAll);
        void DriverUpdaterUpdateResult(int updated_count_fix, IReadOnlyList<IReadOnlyDictionary<string, string>> products_w_results, bool isUpdateAll, string resType);
        /// <summary>
        /// Antivirus events take their own argument objects. QuarantineUsed instead passes the
        /// usage type, the deleted and restored counts, and the result.
        /// </summary>
        void AvScanIssuesFixed(AvScanInfo scanInfo);
        void AvUpdateFinished(TelemetryAvUpdateFinishedArgs updateFinishedTelemetryArgs);
        void AvDetection(AvDetectionArgs detectionArgs);
        void QuarantineUsed(QuarantineUsedType type, int deleted, int restored, OperationResult result);
        /// <summary>
        /// FeedbackShown passes the source and whether the feedback was triggered. CustomerFeedback
        /// adds a rating, comments and whether it was complete.
        /// </summary>
        void FeedbackShown(string source, bool triggered);
        void CustomerFeedback(FeedbackSource source, bool triggered, int rating, string comments, bool complete);

        /// <summary>
        /// Passes whether the firewall was turned on.
        /// </summary>
        void FirewallUsed(bool turnedOn);

        /// <summary>
        /// VPN events take their own telemetry argument objects, except VpnDisconnect, which
        /// carries no data.
        /// </summary>
        void VpnConnect(TelemetryVpnConnectionArgs args);
        void VpnDisconnect();
        void VpnTrafficLimitReached(TelemetryVpnTrafficEventArgs args);
        void VpnUpgradeClick(TelemetryVpnUpgradeClickArgs args);

        /// <summary>
        /// Optimizer scan and optimize both pass the selection, the elapsed TimeSpan and
        /// statistics. Upsell passes only the button title.
        /// </summary>
        void OptimizerScan(OptimizerSelection selection, TimeSpan scanTime, OptimizerStatistics statistics);
        void OptimizerOptimize(OptimizerSelection selection, TimeSpan optimizeTime, OptimizerStatistics statistics);
        void OptimizerUpsell(string buttonTitle);

        /// <summary>
        /// Software updater events come in foreground and background variants. The update calls
        /// pass the result together with the extended product.
        /// </summary>
        void SoftwareUpdaterScan(ScanResult result);
        void SoftwareUpdaterBackgroundScan(ScanResult result);
        void SoftwareUpdaterNewerVersionFound(IReadOnlyList<Product> products);
        void SoftwareUpdaterUpdate(UpdateResult result, ExtendedProduct product);
        void SoftwareUpdaterBackgroundUpdate(UpdateResult result, ExtendedProduct product);

        /// <summary>
        /// Context menu events pass the source, and a click also passes the chosen command.
        /// </summary>
        void ContextMenuOpen(string source);
        void ContextMenuClick(string source, string command);

        /// <summary>
        /// Passes the umbrella state as a string.
        /// </summary>
        void SystrayIconClick(string umbrellaState);
        /// <summary>
        /// Identity assistant scans report start with no data and stop with detailed statistics.
        /// </summary>
        void IdentityAssistantScanStart();
        void IdentityAssistantScanStop(DetailedScanStatistics statistics);

        /// <summary>
        /// Passes the game title, the optimized count and the list of targets.
        /// </summary>
        void GameOptimized(string gameTitle, int optimizedCount, List<string> targetList);
        /// <summary>
        /// A flag change is described by its source, type, state and the game name.
        /// </summary>
        void GameOptimizationFlagChanged(GameOptimizationFlagSource source, GameOptimizationFlagType type, GameOptimizationFlagState state, string game);
        /// <summary>
        /// A list change names the list type, the change source, the change type and the affected
        /// items.
        /// </summary>
        void GameBoosterGameListChanged(GameListType listType, GameListChangeSource source, GameListChangeType type, IEnumerable<string> items);
        /// <summary>
        /// Service events name the service. Timeout handling also passes how the timeout was
        /// handled, and the not-running call also passes a ServiceControllerStatus from
        /// System.ServiceProcess.
        /// </summary>
        void ServiceStartTimeoutDetected(string serviceName);
        void ServiceStartTimeoutHandled(string serviceName, TimeoutStartHandleType timeoutStartHandleType);
        void ServiceStartFailed(string serviceName);
        void ServiceNotRunning(string serviceName, ServiceControllerStatus status);
        /// <summary>
        /// Passes the timer state, a type nested in the Scheduler class, together with the error
        /// text.
        /// </summary>
        void SchedulerError(Scheduler.Scheduler.SchedulerTimerState status, string error);
        void ProtectionModules(TelemetryProtectionModulesArgs args);
        void LightModeConditionsCheck(string result);
        /// <summary>
        /// EpSdk events pass a success flag or error text. A connection failure also passes the
        /// service status and the inner exception as strings.
        /// </summary>
        void EpSdkLicenseUpdate(bool isSuccessfull, string error);
        void EpSdkConnectionFailed(string error, string eppServiceStatus, string innerException);
        /// <summary>
        /// Passes the result of the start attempt and durationMs as a long.
        /// </summary>
        void EpServiceStartAttempt(string result, long durationMs);
    }
}
