/*
 * Forwards telemetry calls from the client side to an IEventTracker and, once started, sends a
 * single install event through ISetupTelemetry after a delay. Almost every handler copies fields
 * from its argument object into the matching tracker call. A few handlers reshape their input
 * first: the purchase events parse a JSON parameter string through JsonToDictionary, the driver
 * updater scan picks one of two tracker calls, and the optimizer events replace a missing duration
 * with zero. The only values shared between calls are the injected collaborators and
 * InstallEventDelay, which StartAsync reads when it begins waiting, so any change to the delay has
 * to be made before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Service.Core.Setup;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
	/// <summary>
	/// Exported as IManagedService so StartAsync runs at service start and sends the install event.
	/// </summary>
	[ExportEx(typeof(IManagedService))]
	[ExportEx(typeof(ITelemetryServiceBase))]
	[ExportEx(typeof(ITelemetryServiceHost))]
	public class HostTelemetryService : HostBaseService, ITelemetryServiceHost, IAsyncStartable
	{
		protected override Type ClientServiceType => typeof(ITelemetryServiceClient);

		/// <summary>
		/// The internal setter allows the delay to be shortened in the same assembly. One minute is
		/// the default wait before the install event is sent.
		/// </summary>
		public TimeSpan InstallEventDelay { get; internal set; } = TimeSpan.FromMinutes(1);

		/// <summary>
		/// Every public handler except StartAsync reports through this tracker.
		/// </summary>
		private readonly IEventTracker _eventTracker;
		private readonly ITaskRunner _taskRunner;
		/// <summary>
		/// Only StartAsync uses this, to send the install event once the delay has passed.
		/// </summary>
		private readonly ISetupTelemetry _setupTelemetry;
		private readonly ILogger _logger = LoggerFactory.GetLogger<HostTelemetryService>(Component.SpotlightService);

		public HostTelemetryService(
			IHostCommunicationService communicationService,
			IEventTracker eventTracker,
			ITaskRunner taskRunner,
			ISetupTelemetry setupTelemetry)
			: base(communicationService)
		{
			_eventTracker = eventTracker;
			_taskRunner = taskRunner;
			_setupTelemetry = setupTelemetry;
		}

		public void SmartScanIssuesFixed(TelemetrySmartScanFixedIssuesArgs args)
		{
			// The source is fixed as "UI", because these calls always come from the interface.
			_eventTracker.SmartScanIssuesFixed(args.Result, "UI", args.Statistics, args.RestartRequired, args.FixTime);
		}

		public void AppOpened(TelemetryAppOpenedArgs args)
		{
			_eventTracker.AppOpened(args.Source, args.SourceVariant, args.Action, args.AppState);
		}

		public void PurchaseClick(TelemetryRawArgs args)
		{
			// This call does not throw for bad input, because JsonToDictionary returns an empty
			// dictionary on any parse failure.
			var parameters = JsonToDictionary(args.ParametersJson);
			// Empty or unparseable parameters mean the event is dropped without being tracked.
			if (parameters.Any())
			{
				_eventTracker.PurchaseClick(parameters);
			}
		}

		public void PurchaseScreens(TelemetryRawArgs args)
		{
			var parameters = JsonToDictionary(args.ParametersJson);
			// Same rule as PurchaseClick: an empty parse result means the tracker is never called.
			if (parameters.Any())
			{
				_eventTracker.PurchaseScreens(parameters);
			}
		}

		public void ButtonClick(TelemetryButtonClickArgs args)
		{
			_eventTracker.ButtonClick(args.ButtonName);
		}

		public void ToggleButtonClick(TelemetryToggleButtonClickArgs args)
		{
			_eventTracker.ToggleButtonClick(args.ButtonName, args.NewState);
		}

		public void ShowScreen(TelemetryShowScreenArgs args)
		{
			_eventTracker.ShowScreen(args.ViewKey, args.Variation, args.Source, args.AppState);
		}

		public void ShowPopup(TelemetryShowPopupArgs args)
		{
			_eventTracker.ShowPopup(args.Popup);
		}

		public void ShowBanner(TelemetryShowBannerArgs args)
		{
			_eventTracker.ShowBanner(args.Banner, args.AppState);
		}

		public void PopupButtonClick(TelemetryPopupButtonClickArgs args)
		{
			_eventTracker.PopupButtonClick(args.Popup, args.ButtonName, args.DropDownChoice);
		}

		public void CloseUi(TelemetryUiCloseArgs args)
		{
			_eventTracker.CloseUi(args.ViewKey);
		}

		public void Error(TelemetryErrorArgs args)
		{
			_eventTracker.Error(args.Component, args.Message, args.Exception, args.AppState);
		}

		public void FileShredderUse(TelemetryFileShredderUseArgs args)
		{
			_eventTracker.FileShredderUse(args.ItemsDeleted, args.ShredderAlgorithm);
		}

		public void DriverUpdaterScan(TelemetryDriverUpdaterScanArgs args)
		{
			// One args type covers both phases. When IsScanStart is true, only the start event is
			// sent and the count, products and result type are ignored. When it is false, the
			// result event is sent.
			if (args.IsScanStart)
			{
				_eventTracker.DriverUpdaterScanStart();
			}
			else
			{
				_eventTracker.DriverUpdaterScan(args.OutdatedCount, args.Products, args.ResultType);
			}
		}

		public void DriverUpdaterUpdateRequested(TelemetryDriverUpdaterUpdateRequestedArgs args)
		{
			_eventTracker.DriverUpdaterUpdateRequested(args.DriverCount, args.IsUpdateAll);
		}

		public void DriverUpdaterUpdateResult(TelemetryDriverUpdaterUpdateResultArgs args)
		{
			_eventTracker.DriverUpdaterUpdateResult(args.UpdateFixCount, args.ProductResults, args.IsUpdateAll, args.ResultType);
		}

		public void AvScanIssuesFixed(TelemetryAvScanIssuesFixedArgs args)
		{
			_eventTracker.AvScanIssuesFixed(args.ScanInfo);
		}

		public void AvUpdateFinished(TelemetryAvUpdateFinishedArgs args)
		{
			// The whole args object goes to the tracker here, not selected fields.
			_eventTracker.AvUpdateFinished(args);
		}

		public void QuarantineUsed(QuarantineUsedArgs args)
		{
			_eventTracker.QuarantineUsed(args.QuarantineType, args.Deleted, args.Restored, args.Result);
		}

		public void FeedbackShown(FeedbackShownArgs args)
		{
			// Source is passed as its ToString text, whereas CustomerFeedback passes its Source
			// unchanged.
			_eventTracker.FeedbackShown(args.Source.ToString(), args.Triggered);
		}

		public void CustomerFeedback(CustomerFeedbackArgs args)
		{
			_eventTracker.CustomerFeedback(args.Source, args.Triggered, args.Rating, args.Comments, args.Complete);
		}

		public void FirewallUsed(FirewallUsedArgs args)
		{
			_eventTracker.FirewallUsed(args.TurnedOn);
		}

		public async Task StartAsync(System.Threading.CancellationToken cancellationToken)
		{
			// Cancellation during the delay throws out of this method, and then no install event
			// is sent.
			await _taskRunner.Delay(InstallEventDelay, cancellationToken);
			// This runs once for each StartAsync call that gets through the delay, and any
			// exception it throws comes back through the returned task.
			_setupTelemetry.SendInstallEvent();
		}

		public void VpnConnect(TelemetryVpnConnectionArgs args)
		{
			_eventTracker.VpnConnect(args);
		}

		/// <summary>
		/// This is the only handler that takes no arguments, so the tracker gets no connection
		/// details for a disconnect.
		/// </summary>
		public void VpnDisconnect()
		{
			_eventTracker.VpnDisconnect();
		}

		public void VpnTrafficLimitReached(TelemetryVpnTrafficEventArgs args)
		{
			_eventTracker.VpnTrafficLimitReached(args);
		}

		public void VpnUpgradeClick(TelemetryVpnUpgradeClickArgs args)
		{
			_eventTracker.VpnUpgradeClick(args);
		}

		public void OptimizerScan(TelemetryOptimizerArgs args)
		{
			// A missing duration is reported as zero instead of null.
			_eventTracker.OptimizerScan(args.Selection, args.Duration ?? TimeSpan.Zero, args.Statistics);
		}
		
		public void OptimizerOptimize(TelemetryOptimizerArgs args)
		{
			// This uses the same zero fallback for a missing duration as OptimizerScan, since both
			// take TelemetryOptimizerArgs.
			_eventTracker.OptimizerOptimize(args.Selection, args.Duration ?? TimeSpan.Zero, args.Statistics);
		}

		public void OptimizerUpsell(TelemetryOptimizerUpsellArgs args)
		{
			_eventTracker.OptimizerUpsell(args.ButtonTitle);
		}

		public void GameBoosterGameOptimized(TelemetryGameBoosterGameOptimizedArgs args)
		{
			// The host and tracker names differ here: GameBoosterGameOptimized calls GameOptimized
			// with the title, count and targets.
			_eventTracker.GameOptimized(args.GameTitle, args.OptimizationsCount, args.OptimizationTargets);
		}

		public void GameBoosterOptimizationFlagChanged(TelemetryGameBoosterOptimizationFlagChangedArgs args)
		{
			// As above, the GameBooster prefix is dropped in the tracker method name, and the four
			// flag fields are passed in the same order.
			_eventTracker.GameOptimizationFlagChanged(args.FlagSource, args.FlagType, args.FlagState, args.Game);
		}

		public void GameBoosterGameListChanged(TelemetryGameBoosterGameListChangedArgs args)
		{
			_eventTracker.GameBoosterGameListChanged(args.ListType, args.ChangeSource, args.ChangeType, args.Items);
		}

		public void ProtectionModules(TelemetryProtectionModulesArgs args)
		{
			// Like AvUpdateFinished and the VPN events, the full args object is handed over
			// unchanged.
			_eventTracker.ProtectionModules(args);
		}

		public void InProductMessageShown(TelemetryInProductMessageShownArgs args)
		{
			_eventTracker.InProductMessageShown(args.Message);
		}

		public void LightModeConditionsCheck(TelemetryLightModeConditionsCheckArgs args)
		{
			_eventTracker.LightModeConditionsCheck(args.Result);
		}

		public void TrackEvent(TelemetryEventArgs args)
		{
			// Duplicate property names make ToDictionary throw, so the event is not tracked.
			_eventTracker.TrackEvent(args.EventName, args.Properties.
				ToDictionary(x => x.Name, x=> x.Value), args.AppState);
		}

		/// <summary>
		/// The result is never null: a JSON null literal deserializes to null and is replaced by an
		/// empty dictionary through ??, and any exception gives an empty dictionary from the catch.
		/// Values stay typed as object, so nested JSON reaches the tracker in whatever form the
		/// deserializer produces.
		/// </summary>
		private Dictionary<string, object> JsonToDictionary(string jsonStr)
		{
			try
			{
				// Surrounding quotes are trimmed and escaped quotes unescaped, so a JSON object
				// that arrives double-encoded as a string can still be parsed. Example:
				// "{\"a\":1}" becomes {"a":1}.
				return JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonStr.Trim('"').Replace("\\\"", "\""))
					?? new Dictionary<string, object>();
			}
			catch (Exception exp)
			{
				// A null input also ends up here, because Trim on null throws inside the try.
				_logger.Warning("Failed to parse telemetry event parameters, error: {Message}", exp.Message);
				// The callers read this empty dictionary as nothing to send and skip the event, so
				// a malformed payload only costs one logged warning.
				return new Dictionary<string, object>();
			}
		}
	}
}
