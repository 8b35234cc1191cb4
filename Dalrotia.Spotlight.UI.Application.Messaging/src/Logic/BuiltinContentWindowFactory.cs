/*
 * Turns an in-product message into a built-in notification window by switching on the trigger's
 * name to one of many builder methods. Create runs the build on the UI thread through the
 * dispatcher, waits a bounded time, and returns the view as a Maybe. The Maybe stays None for an
 * unknown trigger or when the builder throws. Each builder reads string parameters from the
 * trigger and creates a view model. It passes that model the services resolved once in the
 * constructor and a notification model made for this window, then wraps it in a view. The
 * rescue-medium builder also writes a registration back into the shared container.
 */
using System;
using System.Reactive.Concurrency;
using System.Windows.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Icons;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Models;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.BehaviorBasedDetection;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.EppRepair;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.MaliciousDownloadBlocked;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.UnsafeConnectionBlocked;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.UnsafeWebsiteBlocked;
using Dalrotia.Spotlight.UI.Application.Messaging.Views;
using Dalrotia.Spotlight.UI.Application.Messaging.Views.EppRepair;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIocAttributes;
using Serilog;
using TrustLevel = Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked.BlockedApplication.TrustLevel;
using FirewallTrustLevel = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.TrustLevel;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic;

/// <summary>
/// Exported for DryIoc's attribute-based registration; the container is then handed to the
/// constructor so every collaborator can be resolved up front.
/// </summary>
[ExportEx]
public class BuiltinContentWindowFactory : IMessagingWindowFactory
{
    private readonly IWindowPositioner _windowPositioner;
    private readonly ITranslationManager _translationManager;
    private readonly ITelemetryServiceClient _telemetry;
    private readonly IUiThreadDispatcher _uiThreadDispatcher;
    private readonly IMessageBox _messageBox;
    /// <summary>
    /// Kept past construction because the rescue-system builder registers an instance into it each
    /// time that notification is built.
    /// </summary>
    private readonly IContainer _container;
    private readonly IFactory<IOneShotTimer> _oneShotTimerFactory;
    private readonly IFactory<IPeriodicTimer> _periodicTimerFactory;
    /// <summary>
    /// Resolved under the "UiScheduler" service key rather than as the default IScheduler, and
    /// passed only to the firewall view models that also take a one-shot timer.
    /// </summary>
    private readonly IScheduler _uiScheduler;
    /// <summary>
    /// A factory because each builder calls Create() for its own notification model instead of
    /// sharing a single instance across windows.
    /// </summary>
    private readonly IFactory<INotificationModel> _notificationModelFactory;
    private readonly IIconExtractor _iconExtractor;
    private readonly ISettingsServiceClient _settingsClient;
    private readonly IBannerFactory _bannerFactory;
    private readonly IProcessStarter _processStarter;
    private readonly ILogger _logger = LoggerFactory.GetLogger<BuiltinContentWindowFactory>();

    /// <summary>
    /// Resolves every service eagerly, so a missing registration fails when this factory is built
    /// rather than when the first message arrives.
    /// </summary>
    public BuiltinContentWindowFactory(IContainer container)
    {
        _container = container;
        _windowPositioner = container.Resolve<IWindowPositioner>();
        _translationManager = container.Resolve<ITranslationManager>();
        _telemetry = container.Resolve<ITelemetryServiceClient>();
        _uiThreadDispatcher = container.Resolve<IUiThreadDispatcher>();
        _messageBox = container.Resolve<IMessageBox>();
        _oneShotTimerFactory = container.Resolve<IFactory<IOneShotTimer>>();
        _periodicTimerFactory = container.Resolve<IFactory<IPeriodicTimer>>();
        _uiScheduler = container.Resolve<IScheduler>("UiScheduler");
        _notificationModelFactory = container.Resolve<IFactory<INotificationModel>>();
        _iconExtractor = container.Resolve<IIconExtractor>();
        _settingsClient = container.Resolve<ISettingsServiceClient>();
        _bannerFactory = container.Resolve<IBannerFactory>();
        _processStarter = container.Resolve<IProcessStarter>();
    }

    /// <summary>
    /// Blocks the caller for at most five seconds while the view is built on the UI thread. If the
    /// build finishes in time, the result holds the view, or None for an unrecognised trigger or a
    /// thrown exception. If the wait expires, the method returns whatever mainView holds at that
    /// moment.
    /// </summary>
    public Maybe<IMessageView> Create(InProductMessage message)
    {
        // Captured by the dispatched delegate and written from the UI thread; it starts as None so
        // every path that produces no view yields an empty result.
        Maybe<IMessageView> mainView = Maybe.None;
        var builtInNotification = _uiThreadDispatcher.InvokeAsync(() =>
        {
            try
            {
                // Runs inside the dispatched delegate, so the view and its view model are created
                // on the UI dispatcher's thread.
                mainView = CreateBuiltinNotification(message);
            }
            catch (Exception ex)
            {
                // Any exception from a builder is logged with the trigger name and swallowed,
                // leaving mainView as None. That includes Guid.Parse failing in the
                // multiple-detection alert.
                _logger.Error(ex, "Could not create builtin {TriggerName} notification window.", message.Trigger.Name);
            }
        });

        // MatchSome runs the wait only when the dispatcher returned an operation. The discarded
        // value is the Maybe from MatchSome, so a timed-out wait is not told apart from a
        // completed one here.
        _ = builtInNotification.MatchSome(static dispatcherOperation =>
            dispatcherOperation.Wait(TimeSpan.FromSeconds(5)));

        return mainView;
    }

    /// <summary>
    /// Maps the trigger name to its builder. Matching is exact and case-sensitive, so
    /// "Embargo_Message" would fall through to the default. A new notification type needs both a
    /// case here and a builder below.
    /// </summary>
    private Maybe<IMessageView> CreateBuiltinNotification(InProductMessage message)
    {
        switch (message.Trigger.Name)
        {
            case "smartscan_in_progress":
                return CreateSmartScanInProgressView();
            case "epp_repair_reboot_required":
                return CreateRebootRequiredView();
            case "epp_repair_succeeded":
                return CreateSuccessView();
            case "epp_repair_failed":
                return CreateFailedView();
            case "epp_repair_in_progress":
                return CreateInProgressView();
            case "rtp_issues_detected":
                return CreateRtpIssuesDetectedNotification(message);
            case "multiple_rtp_issues_detected":
                return CreateMultipleRtpIssuesDetectedNotification(message);
            case "rtp_reboot_needed":
                return CreateRestartRequiredNotification(message);
            case "rtp_rescue_medium_needed":
                return CreateRescueSystemRequiredNotification();
            case "rtp_behavior_detection":
                return CreateRtpBehaviorDetectionNotification(message);
            case "rtp_behavior_detection_allowed":
                return CreateRtpBehaviorDetectionAllowedNotification();
            case "amsi_detection":
                return CreateRtpAmsiDetectionNotification(message);
            case "denied_domain_blocked":
                return CreateDeniedDomainBlockedNotification(message);
            case "unsafe_website_blocked":
                return CreateUnsafeWebsiteBlockedNotification(message);
            case "domain_unblocked":
                return CreateDomainUnblockedNotification(message);
            case "domain_allowed":
                return CreateDomainAllowedNotification(message);
            case "unsafe_connection_blocked":
                return CreateUnsafeConnectionNotification(message);
            case "malicious_download_blocked":
                return CreateMaliciousDownloadBlockedNotification(message);
            case "malicious_download_allowed":
                return CreateMaliciousDownloadAllowedNotification(message);
            case "embargo_message":
                return CreateEmbargoNotification();
            case "firewall_app_temporarily_blocked":
                return CreateFirewallAppTemporarilyBlocked(message);
            case "firewall_app_allowed":
                return CreateFirewallAppAllowedView(message);
            case "firewall_app_blocked":
                return CreateFirewallAppBlockedView(message);
            case "firewall_intruder_protection_alert":
                return CreateFirewallIntruderProtectionAlertView(message);
            case "firewall_intruder_protection_multiple_detection_alert":
                return CreateFirewallIntruderProtectionMultipleDetectionAlertView(message);
            case "firewall_intruder_protection_attacks_blocked":
                return CreateFirewallIntruderProtectionAttackBlockedView(message);
            case "epp_usb_device_attached":
                return CreateEppUsbDeviceAttached(message);
            // An unknown trigger yields None rather than throwing, so Create returns no view for
            // it and logs nothing.
            default:
                return Maybe.None;
        }
    }

    /// <summary>
    /// Needs no message parameters. Besides the positioner and a fresh notification model, the view
    /// model gets its own periodic timer from the factory and the process starter.
    /// </summary>
    private SmartScanInProgressView CreateSmartScanInProgressView()
    {
        var smartScanLogic = new SmartScanInProgressViewModel(_windowPositioner, _notificationModelFactory.Create(), _periodicTimerFactory.Create(), _processStarter);

        return new SmartScanInProgressView(smartScanLogic);
    }

    private RebootRequiredView CreateRebootRequiredView()
    {
        var rebootRequiredLogic = new RebootRequiredViewModel(_windowPositioner, _notificationModelFactory.Create(), _translationManager);

        return new RebootRequiredView(rebootRequiredLogic);
    }

    /// <summary>
    /// The success case reuses the generic MessageView, while the reboot, failed and in-progress
    /// cases each have their own view type.
    /// </summary>
    private MessageView CreateSuccessView()
    {
        var successLogic = new SuccessViewModel(_windowPositioner, _notificationModelFactory.Create(),
            _translationManager);
        return new MessageView(successLogic);
    }

    private FailedView CreateFailedView()
    {
        var failedViewLogic = new FailedViewModel(_windowPositioner, _notificationModelFactory.Create(),
            _translationManager);

        return new FailedView(failedViewLogic);
    }

    private InProgressView CreateInProgressView()
    {
        var inProgressLogic =
            new InProgressViewModel(_windowPositioner, _notificationModelFactory.Create(), _translationManager);

        return new InProgressView(inProgressLogic);
    }

    /// <summary>
    /// Builds one detection from the MalwareName and FilePath parameters, with the file path stored
    /// in the item's Name. A missing key gives an empty string rather than an error.
    /// </summary>
    private MessageView CreateRtpIssuesDetectedNotification(InProductMessage message)
    {
        var detectionItem = new DetectionItem
        {
            Malware = GetParameterFromMessage(message, "MalwareName"),
            Name = GetParameterFromMessage(message, "FilePath"),
        };

        var rtpIssues = new RtpIssuesDetectedViewModel(
            detectionItem,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager,
            _bannerFactory);
        return new MessageView(rtpIssues);
    }

    /// <summary>
    /// Passes the Threats parameter through as one raw string; any splitting or parsing of it
    /// happens in the view model.
    /// </summary>
    private MessageView CreateMultipleRtpIssuesDetectedNotification(InProductMessage message)
    {
        var threats = GetParameterFromMessage(message, "Threats");

        var rtpIssues = new MultipleRtpIssuesDetectedViewModel(
            threats,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager,
            _bannerFactory);
        return new MessageView(rtpIssues);
    }

    private MessageView CreateRestartRequiredNotification(InProductMessage message)
    {
        var reboot = GetParameterFromMessage(message, "RebootRequiredIsSecondNotification");
        // bool.TryParse ignores letter case, so "True" or "true" gives true. A missing key, an
        // empty string or text such as "yes" leaves the flag false, and the return value is
        // ignored.
        bool.TryParse(reboot, out var isSecondNotification);

        var restartRequired = new RestartRequiredViewModel(
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager,
            isSecondNotification);
        return new MessageView(restartRequired);
    }

    /// <summary>
    /// Besides building the view, replaces the container's IMessageBoxHost registration with this
    /// view model. Later resolutions of IMessageBoxHost from the shared container then return the
    /// most recently built rescue view model. Replace means a second rescue notification overwrites
    /// the earlier registration instead of adding another.
    /// </summary>
    private RescueSystemRequiredView CreateRescueSystemRequiredNotification()
    {
        var rescueSystemRequired = new RescueSystemRequiredViewModel(
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager,
            _messageBox);

        // The messageBox within a messageBoxHost cannot be resolved during a context setting change in RescueSystemRequiredViewModel
        _container.RegisterInstance(typeof(IMessageBoxHost), rescueSystemRequired, IfAlreadyRegistered.Replace);

        return new RescueSystemRequiredView(rescueSystemRequired);
    }

    /// <summary>
    /// Copies five parameters (Id, Malware, File, Parent, Trigger) into the detection item, and
    /// each missing one becomes an empty string. The Trigger parameter is a value inside the
    /// message, separate from the trigger name used for dispatch.
    /// </summary>
    private MessageView CreateRtpBehaviorDetectionNotification(InProductMessage message)
    {
        var detectionItem = new BehaviorBasedDetectionItem
        {
            Id = GetParameterFromMessage(message, "Id"),
            Malware = GetParameterFromMessage(message, "Malware"),
            File = GetParameterFromMessage(message, "File"),
            Parent = GetParameterFromMessage(message, "Parent"),
            Trigger = GetParameterFromMessage(message, "Trigger")
        };

        var rtpBehaviorDetection = new RtpBehaviorDetectionViewModel(
            detectionItem,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager,
            _bannerFactory);
        return new MessageView(rtpBehaviorDetection);
    }

    private MessageView CreateRtpBehaviorDetectionAllowedNotification()
    {
        var detectionAllowed = new RtpBehaviorDetectionAllowedViewModel(
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager);
        return new MessageView(detectionAllowed);
    }

    /// <summary>
    /// Unlike the single RTP detection, the AMSI view model takes the DataFile and MalwareName
    /// strings directly instead of a detection item.
    /// </summary>
    private MessageView CreateRtpAmsiDetectionNotification(InProductMessage message)
    {
        var dataFile = GetParameterFromMessage(message, "DataFile");
        var malware = GetParameterFromMessage(message, "MalwareName");

        var rtpAmsiDetection = new RtpAmsiDetectionViewModel(
            dataFile,
            malware,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager);

        return new MessageView(rtpAmsiDetection);
    }

    private MessageView CreateDeniedDomainBlockedNotification(InProductMessage message)
    {
        // Reads with a "False" fallback rather than through the empty-string helper. Either way a
        // missing key ends as false, since TryParse fails on both and sets its output to false.
        var allowUnblockValue = message.Trigger.Parameters.GetValueOrDefault("AllowUnblock", "False");
        // Only a case-insensitive "true" enables unblocking. Text such as "1" or "yes" fails to
        // parse and leaves it false.
        bool.TryParse(allowUnblockValue, out var allowUnblock);

        var blockedDomainViewModel = new BlockedDomainViewModel(
            GetParameterFromMessage(message, "Domain"),
            allowUnblock,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager);
        return new MessageView(blockedDomainViewModel);
    }

    /// <summary>
    /// The Domain and Type strings go after the notification model here, whereas the
    /// malicious-download builder passes them first. Keep each constructor's own argument order.
    /// </summary>
    private MessageView CreateUnsafeWebsiteBlockedNotification(InProductMessage message)
    {
        var domain = GetParameterFromMessage(message, "Domain");
        var type = GetParameterFromMessage(message, "Type");

        var unsafeWebsiteBlocked = new UnsafeWebsiteBlockedViewModel(
            _windowPositioner,
            _notificationModelFactory.Create(),
            domain,
            type,
            _translationManager);
        return new MessageView(unsafeWebsiteBlocked);
    }

    private MessageView CreateDomainUnblockedNotification(InProductMessage message)
    {
        var domainUnblockedViewModel = new DomainUnblockedViewModel(GetParameterFromMessage(message, "Domain"),
            _windowPositioner, _notificationModelFactory.Create(), _translationManager);
        return new MessageView(domainUnblockedViewModel);
    }

    /// <summary>
    /// Passes Domain and Thumbprint as plain strings; the view model receives empty strings when
    /// either key is absent.
    /// </summary>
    private MessageView CreateUnsafeConnectionNotification(InProductMessage message)
    {
        var domain = GetParameterFromMessage(message, "Domain");
        var thumbprint = GetParameterFromMessage(message, "Thumbprint");

        var unsafeConnectionBlocked = new UnsafeConnectionBlockedViewModel(
            domain,
            thumbprint,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager);
        return new MessageView(unsafeConnectionBlocked);
    }

    private MessageView CreateMaliciousDownloadBlockedNotification(InProductMessage message)
    {
        var domain = GetParameterFromMessage(message, "Domain");
        var type = GetParameterFromMessage(message, "Type");

        var maliciousDownloadBlocked = new MaliciousDownloadBlockedViewModel(
            domain,
            type,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager);
        return new MessageView(maliciousDownloadBlocked);
    }

    /// <summary>
    /// Reads only the Domain parameter; unlike the blocked case, there is no Type to pass.
    /// </summary>
    private MessageView CreateMaliciousDownloadAllowedNotification(InProductMessage message)
    {
        var domain = GetParameterFromMessage(message, "Domain");

        var maliciousDownloadAllowed = new MaliciousDownloadAllowedViewModel(
            domain,
            _windowPositioner,
            _notificationModelFactory.Create(),
            _translationManager);
        return new MessageView(maliciousDownloadAllowed);
    }

    /// <summary>
    /// Shared lookup for trigger parameters with string.Empty as the fallback. A missing key
    /// therefore reaches the view models as an empty string instead of raising an error here.
    /// </summary>
    private static string GetParameterFromMessage(InProductMessage message, string key)
    {
        return message.Trigger.Parameters.GetValueOrDefault(key, string.Empty);
    }

    /// <summary>
    /// Performs the same lookup as GetParameterFromMessage inline, so changing the helper's
    /// fallback would not affect this builder.
    /// </summary>
    private MessageView CreateDomainAllowedNotification(InProductMessage message)
    {
        var domainAllowedViewModel = new DomainAllowedViewModel(message.Trigger.Parameters.GetValueOrDefault("Domain", string.Empty),
            _windowPositioner, _notificationModelFactory.Create(), _translationManager);
        return new MessageView(domainAllowedViewModel);
    }

    /// <summary>
    /// Needs nothing from the message; the embargo view model gets only the positioner and a fresh
    /// notification model.
    /// </summary>
    private EmbargoView CreateEmbargoNotification()
    {
        var embargoViewModel = new EmbargoViewModel(_windowPositioner, _notificationModelFactory.Create());
        return new EmbargoView(embargoViewModel);
    }

    /// <summary>
    /// Assembles a BlockedApplication from five parameters. The current trust level is mapped from
    /// the plugin enum's name. The previous level is fixed at Trusted, so the view model always
    /// sees a move from Trusted to the mapped level.
    /// </summary>
    private MessageView CreateFirewallAppTemporarilyBlocked(InProductMessage message)
    {
        var id = GetParameterFromMessage(message, "Id");
        var name = GetParameterFromMessage(message, "Name");
        var path = GetParameterFromMessage(message, "Path");
        // Raw enum name as sent in the message; GetBlockedAppTrustLevel converts it below.
        var trustLevel = GetParameterFromMessage(message, "TrustLevel");
        var updated = GetParameterFromMessage(message, "Updated");
        // An Updated value of "true" in any letter case marks the application as changed. Anything
        // else, including a missing key, leaves it false.
        _ = bool.TryParse(updated, out var appChanged);

        var firewallAppTemporarilyBlocked = new AppTemporarilyBlockedViewModel(
            new BlockedApplication
            {
                DetectionId = id,
                Name = name,
                Path = path,
                CurrentTrustLevel = GetBlockedAppTrustLevel(trustLevel),
                PreviousTrustLevel = TrustLevel.Trusted,
                ApplicationChanged = appChanged
            },
            _windowPositioner,
            _notificationModelFactory.Create(),
            _telemetry,
            _iconExtractor,
            _translationManager);
        return new MessageView(firewallAppTemporarilyBlocked);
    }

    /// <summary>
    /// Passes the Name parameter to AppRuleActionChangedModel.Allowed. Like the other timed
    /// firewall views, it gets a fresh one-shot timer and the UI scheduler.
    /// </summary>
    private MessageView CreateFirewallAppAllowedView(InProductMessage message)
    {
        var ruleAction = GetParameterFromMessage(message, "Name");
        var viewModel = new AppRuleActionChangedViewModel(AppRuleActionChangedModel.Allowed(ruleAction),
            _windowPositioner, _notificationModelFactory.Create(), _oneShotTimerFactory.Create(), _telemetry, _translationManager, _uiScheduler);
        return new MessageView(viewModel);
    }

    /// <summary>
    /// Identical to the allowed builder apart from using AppRuleActionChangedModel.Blocked, so
    /// constructor changes apply to both.
    /// </summary>
    private MessageView CreateFirewallAppBlockedView(InProductMessage message)
    {
        var ruleAction = GetParameterFromMessage(message, "Name");
        var viewModel = new AppRuleActionChangedViewModel(AppRuleActionChangedModel.Blocked(ruleAction),
            _windowPositioner, _notificationModelFactory.Create(), _oneShotTimerFactory.Create(), _telemetry, _translationManager, _uiScheduler);
        return new MessageView(viewModel);
    }

    private MessageView CreateFirewallIntruderProtectionAlertView(InProductMessage message)
    {
        // The keys come from nameof, so they are "Id" and "IpAddress". Renaming those IpRuleInfo
        // properties changes which message parameters are read.
        var id = GetParameterFromMessage(message, nameof(IpRuleInfo.Id));
        var ipAddress = GetParameterFromMessage(message, nameof(IpRuleInfo.IpAddress));
        var viewModel = new IntruderProtectionAlertViewModel(new IpRuleInfo(id, ipAddress), _windowPositioner, _notificationModelFactory.Create(),
            _oneShotTimerFactory.Create(), _telemetry, _translationManager, _uiScheduler);
        return new MessageView(viewModel);
    }

    private MessageView CreateFirewallIntruderProtectionMultipleDetectionAlertView(InProductMessage message)
    {
        var connectionName = GetParameterFromMessage(message, "ConnectionName");
        // A missing NetworkId reaches Guid.Parse as an empty string and throws. Create catches and
        // logs that exception, and no view is returned.
        var networkId = Guid.Parse(GetParameterFromMessage(message, "NetworkId"));
        var viewModel = new IntruderProtectionMultipleDetectionAlertViewModel(connectionName, networkId, _windowPositioner, _notificationModelFactory.Create(),
            _telemetry, _translationManager);
        return new MessageView(viewModel);
    }

    /// <summary>
    /// Reads only ConnectionName. Like the other timed firewall views it gets a one-shot timer and
    /// the UI scheduler, but here the scheduler comes before the translation manager in the
    /// argument list.
    /// </summary>
    private MessageView CreateFirewallIntruderProtectionAttackBlockedView(InProductMessage message)
    {
        var connectionName = GetParameterFromMessage(message, "ConnectionName");
        var viewModel = new IntruderProtectionAllAttacksBlockedViewModel(connectionName, _windowPositioner, _notificationModelFactory.Create(), _oneShotTimerFactory.Create(), _uiScheduler,
            _translationManager);
        return new MessageView(viewModel);
    }

    /// <summary>
    /// Forwards four USB-related parameters as strings. This is the only builder that passes the
    /// settings client, and it puts the translation manager before the positioner and notification
    /// model.
    /// </summary>
    private MessageView CreateEppUsbDeviceAttached(InProductMessage message)
    {
        var rootPath = GetParameterFromMessage(message, "RootPath");
        var volumeName = GetParameterFromMessage(message, "VolumeName");
        var scanName = GetParameterFromMessage(message, "ScanName");
        var usbSerialNumber = GetParameterFromMessage(message, "UsbSerialNumber");

        var viewModel = new ExternalDriveDetectedViewModel(rootPath, volumeName, scanName, usbSerialNumber, _settingsClient, _translationManager, _windowPositioner,
            _notificationModelFactory.Create());

        return new MessageView(viewModel);
    }

    /// <summary>
    /// Maps the firewall plugin's trust level onto the view model's enum. "Trusted" becomes
    /// Trusted, while an empty or unparsable name, and any other parsed level, becomes Unknown.
    /// </summary>
    private static TrustLevel GetBlockedAppTrustLevel(string trustLevel)
    {
        // This Enum.TryParse overload is case-sensitive, so "trusted" fails to parse and returns
        // Unknown here.
        if (!Enum.TryParse(trustLevel, out FirewallTrustLevel parsedLevel))
        {
            return TrustLevel.Unknown;
        }

        // The discard arm gives Unknown for every plugin level other than Trusted. Any new plugin
        // level needs its own arm to map to anything else.
        return parsedLevel switch
        {
            FirewallTrustLevel.Trusted => TrustLevel.Trusted,
            _ => TrustLevel.Unknown,
        };
    }
}
