/*
 * Turns product happenings (scans, screens, clicks, installs, errors, in-product messages, VPN,
 * drivers, software updates, Game Booster, service health) into named analytics events, each with
 * a property dictionary. Every method sends its event to _mixpanel, and many also report a feature
 * open, use or schedule to _aarrrFunnel. Heartbeat also sends through the lazily created
 * _burgerHeartbeatSender. Private helpers build the property sets shared by several methods:
 * screen names, in-product message fields, software updater results and AV scan routing. The only
 * mutable state is the Error throttle buffer, which drops repeats of one error within five
 * minutes, and the flag that lets Dispose run its body once. No method awaits or inspects what a
 * tracker call returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Service.Core.Installer;
using Dalrotia.Spotlight.Service.Core.Telemetry.Burger;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Licensing.Tracking;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.ServiceWorker;
using ServiceStack.Text;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    /// <summary>
    /// Exported under both IEventTracker and ILicensingEventTracker, so one class serves both
    /// contracts. Most methods build a fresh dictionary per call, so callers share no property
    /// state between events.
    /// </summary>
    [ExportEx(typeof(IEventTracker))]
    [ExportEx(typeof(ILicensingEventTracker))]
    public sealed class EventTracker : IEventTracker, ILicensingEventTracker
    {
        /// <summary>
        /// Main event sink: every public tracking method except FeedbackShown and CustomerFeedback
        /// sends at least one event through it, and Dispose disposes it.
        /// </summary>
        private readonly IMixpanelEventTracker _mixpanel;
        /// <summary>
        /// Funnel tracker that receives feature open, use, schedule, install, feedback and message
        /// calls in addition to the _mixpanel events.
        /// </summary>
        private readonly IAarrrEventTracker _aarrrFunnel;
        /// <summary>
        /// Read only by Error, to timestamp occurrences and compute throttle window ends.
        /// </summary>
        private readonly IClock _clock;
        /// <summary>
        /// Used only by Sanitize, to replace an IP address trigger parameter with its hash before
        /// it is sent.
        /// </summary>
        private readonly ISha256HashProvider _sha256HashProvider;
        /// <summary>
        /// Lazy, so the sender is not created until the first Heartbeat call reads Value.
        /// </summary>
        private readonly Lazy<IHeartbeatSender> _burgerHeartbeatSender;
        /// <summary>
        /// Consulted only by Install, and only when the install is not an update.
        /// </summary>
        private readonly IGdIdProvider _gdIdProvider;

        /// <summary>
        /// Maps each Error key (component + message + exception chain) to the UTC time its throttle
        /// window ends. It is concurrent because Error can run on several threads at once.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _errorBuffer = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// 0 until Dispose first runs, then 1; it is changed only through Interlocked.Exchange.
        /// </summary>
        private int _isDisposed;

        /// <summary>
        /// Only stores the dependencies; nothing is called here, so the heartbeat sender is still
        /// uncreated when construction finishes.
        /// </summary>
        public EventTracker(
            IMixpanelEventTracker mixpanel,
            IAarrrEventTracker aarrrFunnel,
            IClock clock,
            ISha256HashProvider sha256HashProvider,
            Lazy<IHeartbeatSender> burgerHeartbeatSender,
            IGdIdProvider gdIdProvider)
        {
            _mixpanel = mixpanel;
            _aarrrFunnel = aarrrFunnel;
            _clock = clock;
            _sha256HashProvider = sha256HashProvider;
            _burgerHeartbeatSender = burgerHeartbeatSender;
            _gdIdProvider = gdIdProvider;
        }

        public void TrackEvent(string eventName)
        {
            _mixpanel.TrackEventAsync(eventName);
        }

        /// <summary>
        /// The caller's dictionary is modified and passed on as is, not copied.
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, object> eventProperties, ApplicationState? appState = null)
        {
            // The state is recorded only when it is Hidden; null or any other state adds nothing.
            // If the caller's dictionary already holds the "ApplicationState" key, Dictionary.Add
            // throws before anything is sent.
            if (appState == ApplicationState.Hidden)
            {
                eventProperties.Add(nameof(ApplicationState), appState);
            }

            _mixpanel.TrackEventAsync(eventName, eventProperties);
        }

        public void SettingChanged(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Setting Changed", parameters);
        }

        public void LicenseChanged(string section)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "section", section },
            };

            _mixpanel.TrackEventAsync("Spotlight License Change", trackingProperties);
        }

        /// <summary>
        /// The same parameters go to _mixpanel and _aarrrFunnel, then the separate heartbeat sender
        /// runs with no cancellation token.
        /// </summary>
        public void Heartbeat(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Heartbeat", parameters);
            _aarrrFunnel.Heartbeat(parameters);
            // Reading Value creates the sender on the first heartbeat; later heartbeats reuse that
            // instance.
            _burgerHeartbeatSender.Value.Send(CancellationToken.None);
        }

        public void SpotlightProfileChange(string section)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "section", section },
            };

            _mixpanel.TrackEventAsync("Spotlight Profile Change", trackingProperties);
        }

        public void SmartScanStart(string source)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "source", source },
            };

            _mixpanel.TrackEventAsync("Spotlight Smart Scan Start", trackingProperties);
        }

        /// <summary>
        /// Builds two property sets from the same statistics: one keeps them nested under "stats",
        /// the other spreads them flat beside the result fields.
        /// </summary>
        public void SmartScanStop(OperationResult result, string source, DetailedScanStatistics statistics, IEnumerable<string> errorMessages, TimeSpan? scanDuration, IEnumerable<string> outdatedSoftware, bool avUpdateInProgress)
        {
            // Reflects over the runtime type's public properties and keys each value by the name
            // GetDataMember returns for it. ToDictionary throws if two properties map to the same
            // name.
            var statisticsProperties = statistics.GetType()
                .GetProperties()
                .ToDictionary(prop => prop.GetDataMember().Name, prop => prop.GetValue(statistics, null));

            // Duration is whole seconds rounded away from zero: 12.5 s becomes 13, 12.4 s becomes
            // 12, and a null duration is sent as null.
            var mixpanelEventParameters = new Dictionary<string, object>
            {
                { "type", result.ToString() },
                { "stats", statisticsProperties },
                { "duration", scanDuration.HasValue ? (int)Math.Round(scanDuration.Value.TotalSeconds, 0, MidpointRounding.AwayFromZero) : (int?)null },
                { "outdated_software_name", outdatedSoftware }
            };

            // Starts as a copy of the flat statistics, then the initializer Adds the result
            // fields; a statistic whose data member name is "type", "source", "errors", "duration"
            // or "av_update_in_progress" makes that Add throw.
            var aarrrEventParameters = new Dictionary<string, object>(statisticsProperties)
            {
                { "type", result.ToString() },
                { "source", source},
                { "errors", errorMessages },
                { "duration", scanDuration.HasValue ? (int)Math.Round(scanDuration.Value.TotalSeconds, 0, MidpointRounding.AwayFromZero) : (int?)null },
                { "av_update_in_progress", avUpdateInProgress }
            };

            // The dictionary with nested stats and outdated software goes to the funnel, while the
            // flat one with source, errors and the AV update flag is the _mixpanel event.
            _aarrrFunnel.FeatureUsed("SmartScan", source, mixpanelEventParameters);
            _mixpanel.TrackEventAsync("Spotlight Smart Scan Stop", aarrrEventParameters);
        }

        public void BackgroundScanStart()
        {
            _mixpanel.TrackEventAsync("Spotlight Background Scan Start");
        }

        /// <summary>
        /// Same shape as SmartScanStop without source, outdated software or the AV update flag; the
        /// funnel source is fixed to "Service".
        /// </summary>
        public void BackgroundScanStop(OperationResult result, DetailedScanStatistics statistics, IEnumerable<string> errorMessages, TimeSpan? scanDuration)
        {
            var statisticsProperties = statistics.GetType()
                .GetProperties()
                .ToDictionary(prop => prop.GetDataMember().Name, prop => prop.GetValue(statistics, null));

            var trackingParameters = new Dictionary<string, object>
            {
                {"stats", statisticsProperties},
                {"type", result.ToString()},
                {"duration", scanDuration.HasValue ? (int)Math.Round(scanDuration.Value.TotalSeconds, 0, MidpointRounding.AwayFromZero) : (int?)null}
            };

            var aarrrEventParameters = new Dictionary<string, object>(statisticsProperties)
            {
                { "type", result.ToString() },
                { "errors", errorMessages },
                { "duration", scanDuration.HasValue ? (int)Math.Round(scanDuration.Value.TotalSeconds, 0, MidpointRounding.AwayFromZero) : (int?)null }
            };

            // The nested "stats" set goes to the funnel and the flat copy with errors goes to
            // _mixpanel.
            _aarrrFunnel.FeatureUsed("SmartBackgroundScan", "Service", trackingParameters);
            _mixpanel.TrackEventAsync("Spotlight Background Scan Stop", aarrrEventParameters);
        }

        /// <summary>
        /// A cancel is reported under the same event name and funnel feature as a stop, with the
        /// type set to the Canceled result and no statistics.
        /// </summary>
        public void BackgroundScanCancel(TimeSpan? scanDuration)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "type", OperationResult.Canceled.ToString() },
                { "duration", scanDuration.HasValue ? (int)Math.Round(scanDuration.Value.TotalSeconds, 0, MidpointRounding.AwayFromZero) : (int?)null }
            };

            _aarrrFunnel.FeatureUsed("SmartBackgroundScan", "Service", trackingProperties);
            _mixpanel.TrackEventAsync("Spotlight Background Scan Stop", trackingProperties);
        }

        /// <summary>
        /// The _mixpanel event carries source, variant, action and, for a Hidden app, the state;
        /// the funnel receives only the fixed screen name "Main", source and variant.
        /// </summary>
        public void AppOpened(string source, string sourceVariant, string action, ApplicationState? appState = null)
        {
            const string main = "Main";
            var trackingProperties = new Dictionary<string, object>
            {
                { "source", source },
                { "source_variant", sourceVariant },
                { "action", action }
            };

            if (appState == ApplicationState.Hidden)
            {
                trackingProperties.Add(nameof(ApplicationState), appState);
            }

            _mixpanel.TrackEventAsync("Spotlight App Opened", trackingProperties);
            // The funnel call does not receive action or application state.
            _aarrrFunnel.AppOpen(main, source, sourceVariant);
        }

        public void PurchaseClick(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Purchase Click", parameters);
        }

        public void PurchaseScreens(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Purchase Screens", parameters);
        }

        /// <summary>
        /// Buttons names must be in format featureToActivate_buttonText
        /// </summary>
        /// <param name="buttonName">featureToActivate_buttonText</param>
        public void ButtonClick(string buttonName)
        {
            // No key is a prefix of another, so at most one entry can match whichever order the
            // loop visits them in.
            var nameToEventMapping = new Dictionary<string, string>
            {
                {"purchase_", "Spotlight Purchase Click"},
                {"smart_scan_", "Spotlight Smart Scan Click"},
                {"security_", "Spotlight Security Click"},
                {"privacy_", "Spotlight Privacy Click"},
                {"performance_", "Spotlight Performance Click"},
            };

            // Example: "security_scan_now" matches "security_" and sends "Spotlight Security
            // Click" with property "security_click" = "scan_now". A null buttonName throws on
            // StartsWith.
            foreach (var eventMapping in nameToEventMapping)
            {
                var featureToActivate = eventMapping.Key;

                if (buttonName.StartsWith(featureToActivate))
                {
                    // The property key is the matched prefix plus "click", and the value is the
                    // button name with that prefix removed.
                    _mixpanel.TrackEventAsync(eventMapping.Value, new Dictionary<string, object>
                    {
                        { featureToActivate + "click", buttonName.Substring(featureToActivate.Length) }
                    });
                    // Return here so a matched button is not also sent as the generic click below.
                    return;
                }
            }

            // Reached only when no known prefix matched, so the full button name is sent
            // unchanged.
            _mixpanel.TrackEventAsync("Spotlight Button Click", new Dictionary<string, object>
            {
                { "button_click", buttonName }
            });
        }

        /// <summary>
        /// The state is sent as its enum name text.
        /// </summary>
        public void ToggleButtonClick(string buttonName, ToggleButtonState newState)
        {
            _mixpanel.TrackEventAsync("Spotlight Toggle Button Click", new Dictionary<string, object>
            {
                { "button_click", buttonName },
                { "new_state", newState.ToString() },
            });
        }

        /// <summary>
        /// Sends one show-screen event chosen by the view key's prefix, then, for a fixed set of
        /// exact view keys, a funnel feature open.
        /// </summary>
        public void ShowScreen(string viewKey, string variation, ShowScreenSource source, ApplicationState? appState = null)
        {
            // The first tuple item is the event name and the second is the property dictionary for
            // it.
            var (eventPrefix, eventName) = GetShowScreenMixpanelParameters(viewKey, variation);

            // Hidden state is added to the freshly built screen dictionary, so no caller data is
            // changed here.
            if (appState == ApplicationState.Hidden)
            {
                eventName.Add(nameof(ApplicationState), appState);
            }

            _mixpanel.TrackEventAsync(eventPrefix, eventName);

            // Matches the whole view key, prefix included; a key not listed here sends only the
            // show-screen event. Only the AV, Modules, Quarantine and Game Booster cases pass the
            // source to the funnel.
            switch (viewKey)
            {
                case "security_ScannerIntro":
                    _aarrrFunnel.FeatureOpen("AV", source.ToString());
                    break;
                case "security_StatusOverview":
                    _aarrrFunnel.FeatureOpen("Modules", source.ToString());
                    break;
                case "security_QuarantineList":
                    _aarrrFunnel.FeatureOpen("Quarantine", source.ToString());
                    break;
                case "privacy_FileShredderIntro":
                    _aarrrFunnel.FeatureOpen("FileShredder");
                    break;
                case "DriverFeatureOverview":
                    _aarrrFunnel.FeatureOpen("DriverUpdater");
                    break;
                case "privacy_PrivacyProfileIntro":
                    _aarrrFunnel.FeatureOpen("PrivacySettings");
                    break;
                case "security_FirewallSdkStatus":
                case "security_Firewall":
                    _aarrrFunnel.FeatureOpen("Firewall");
                    break;
                case "performance_OptimizerStart":
                    _aarrrFunnel.FeatureOpen("Optimizer");
                    break;
                case "security_SoftwareUpdaterIntro":
                    _aarrrFunnel.FeatureOpen("SoftwareUpdater");
                    break;
                // All three Game Booster screens count as one feature open and also send a
                // separate Game Booster open event with the same source.
                case "performance_GameBoosterDashboard":
                case "performance_GameBoosterIncompatible":
                case "performance_GameBoosterNoGames":
                    _aarrrFunnel.FeatureOpen("GameBooster", source.ToString());
                    _mixpanel.TrackEventAsync("Spotlight Game Booster Open", new Dictionary<string, object>
                    {
                        { "source", source.ToString() }
                    });
                    break;
            }
        }

        public void ShowPopup(string popup)
        {
            _mixpanel.TrackEventAsync("Spotlight Show Popup", new Dictionary<string, object>
            {
                { "popup", popup }
            });
        }

        /// <summary>
        /// The banner property is always sent; the state is added only for Hidden.
        /// </summary>
        public void ShowBanner(string banner, ApplicationState? appState = null)
        {
            var trackingParameters = new Dictionary<string, object>
            {
                { "banner", banner }
            };

            if (appState == ApplicationState.Hidden)
            {
                trackingParameters.Add(nameof(ApplicationState), appState);
            }

            _mixpanel.TrackEventAsync("Spotlight Show Banner", trackingParameters);
        }

        /// <summary>
        /// The drop-down property is added only when a choice is given, so a null choice sends
        /// popup and button alone.
        /// </summary>
        public void PopupButtonClick(string popup, string buttonName, string dropDownChoice)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "popup", popup },
                { "button", buttonName },
            };

            if (dropDownChoice != null)
            {
                trackingProperties.Add("drop_down", dropDownChoice);
            }

            _mixpanel.TrackEventAsync("Spotlight Popup Button Click", trackingProperties);
        }

        /// <summary>
        /// Mirrors SmartScanStop's split: flat statistics plus result and restart flag for
        /// _mixpanel, nested stats plus rounded fix time for the funnel.
        /// </summary>
        public void SmartScanIssuesFixed(OperationResult result, string source, ScanStatistics statistics, bool restartRequired, TimeSpan? fixTime)
        {
            var statisticsProperties = statistics.GetType()
                .GetProperties()
                .ToDictionary(prop => prop.GetDataMember().Name, prop => prop.GetValue(statistics, null));

            var mixpanelEventParameters = new Dictionary<string, object>
            {
                { "type", result.ToString() },
                { "stats", statisticsProperties },
                { "fix_time", fixTime.HasValue ? (int)Math.Round(fixTime.Value.TotalSeconds, 0, MidpointRounding.AwayFromZero) : (int?)null },
            };

            // This set uses the key "Type" with a capital T, unlike the lowercase "type" in the
            // nested set.
            var aarrrEventParameters = new Dictionary<string, object>(statisticsProperties)
            {
                { "Type", result.ToString() },
                { "restart_required", restartRequired },
            };

            // The _mixpanel event is sent before the funnel call here, the reverse of
            // SmartScanStop.
            _mixpanel.TrackEventAsync("Spotlight Smart Scan Issues Fixed", aarrrEventParameters);
            _aarrrFunnel.FeatureUsed("SmartFix", source, mixpanelEventParameters);
        }

        /// <summary>
        /// The command is added to the shared message properties and the same dictionary goes to
        /// both trackers, keyed on the trigger name for the funnel.
        /// </summary>
        public void InProductMessageClicked(InProductMessage message, string command)
        {
            var trackingProperties = GetMessageProperties(message);
            // Dictionary.Add throws if the message properties already contain "command".
            trackingProperties.Add("command", command);

            _mixpanel.TrackEventAsync("Spotlight IPM Clicked", trackingProperties);
            _aarrrFunnel.InProductMessageClicked(message.Trigger.Name, trackingProperties);
        }

        /// <summary>
        /// Uses the same properties as the clicked event without a command; the funnel call gets
        /// the trigger name separately.
        /// </summary>
        public void InProductMessageShown(InProductMessage message)
        {
            var trackingProperties = GetMessageProperties(message);

            _mixpanel.TrackEventAsync("Spotlight IPM Shown", trackingProperties);
            _aarrrFunnel.InProductMessageShown(message.Trigger.Name, trackingProperties);
        }

        /// <summary>
        /// Only _mixpanel hears about skipped messages.
        /// </summary>
        public void InProductMessageSkipped(InProductMessage message, SkipReason skipReason)
        {
            var trackingProperties = GetMessageProperties(message);
            // The skip reason is added as the enum value itself, not as its text.
            trackingProperties.Add("skip_reason", skipReason);

            _mixpanel.TrackEventAsync("Spotlight IPM Skipped", trackingProperties);
        }

        /// <summary>
        /// The suppressed, ready, enqueued and event-sent methods below send only the shared
        /// message properties, each under its own _mixpanel event name.
        /// </summary>
        public void InProductMessageSuppressed(InProductMessage message)
        {
            var trackingProperties = GetMessageProperties(message);
            _mixpanel.TrackEventAsync("Spotlight IPM Suppressed", trackingProperties);
        }
        public void InProductMessageReady(InProductMessage message)
        {
            var trackingProperties = GetMessageProperties(message);
            _mixpanel.TrackEventAsync("Spotlight IPM Ready", trackingProperties);
        }
        public void InProductMessageEnqueued(InProductMessage message)
        {
            var trackingProperties = GetMessageProperties(message);
            _mixpanel.TrackEventAsync("Spotlight IPM Enqueued", trackingProperties);
        }

        public void InProductMessageEventSent(InProductMessage message)
        {
            var trackingProperties = GetMessageProperties(message);
            _mixpanel.TrackEventAsync("Spotlight IPM Event Sent", trackingProperties);
        }

        /// <summary>
        /// The view key is sent as the last view shown before the UI closed.
        /// </summary>
        public void CloseUi(string viewKey)
        {
            _mixpanel.TrackEventAsync("Spotlight Close UI", new Dictionary<string, object>
            {
                { "last_view", viewKey }
            });
        }

        public void Error(string component, string message, Exception exception, ApplicationState? appState = null)
        {
            // This function is a special case built out with throtling requirements in mind.
            // We do not want to spam additional telemetry if the exact same error messages are repeated.
            // (even if exception is the same the stack trace may change depreciating it).
            var exceptionStringWhenUsefulElseNull = exception == null
                ? null
                : string.Join(" -> ", exception.EnumerateMessagesRecursively());
            // Keys are plain concatenation with no separator, so a null exception contributes
            // nothing to the key.
            var errorKey = component + message + exceptionStringWhenUsefulElseNull;
            // One timestamp is read and used both for the throttle check and for the new window
            // end, so both agree within a call.
            var utcNow = _clock.UtcNow;
            // Window length is five minutes from the occurrence that opened it.
            var errorBufferEndTime = utcNow.AddMinutes(5);
            var isThrottled = false;

            // Clean the buffer every so often
            if (_errorBuffer.Count > 1000)
            {
                // Clearing drops every window, so right after a clear each error, even a repeat,
                // is sent again and opens a new window.
                _errorBuffer.Clear();
            }

            // A new key is stored with this call's window end and is never throttled. For an
            // existing key the update delegate decides.
            _errorBuffer.AddOrUpdate(errorKey, errorBufferEndTime, (key, oldValue) =>
            {
                // Example: first occurrence at minute 0 stores minute 5 and is sent; a repeat at
                // minute 3 is throttled and leaves minute 5; a repeat at minute 6 is sent and
                // stores minute 11.
                isThrottled = utcNow <= oldValue;
                // A throttled repeat keeps the old end, so repeats cannot keep extending the
                // window.
                return isThrottled ? oldValue : errorBufferEndTime;
            });
            // The flag is set only inside the update delegate, so it stays false for a first
            // occurrence and for an expired window.
            if (isThrottled)
            {
                return;
            }

            // "Exception" is the messages of the exception chain joined with " -> ", or null when
            // no exception was passed.
            var eventProperties = new Dictionary<string, object>
            {
                { "Component", component },
                { "Message", message },
                { "Exception", exceptionStringWhenUsefulElseNull },
            };

            if (appState == ApplicationState.Hidden)
            {
                eventProperties.Add(nameof(ApplicationState), appState);
            }

            _mixpanel.TrackEventAsync("Spotlight Error", eventProperties);
        }

        /// <summary>
        /// Builds an error event from an event report and reuses the "Spotlight Error" name; it
        /// bypasses the throttling in Error, so every report is sent.
        /// </summary>
        public void UnhandledError(IEventReport report, string source)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "Component", source },
                { "Message", report.EventType.GetName() },
                { "Event Message", report.Message },
                { "Event Provider Name", report.ProviderName },
                { "Event Application Name", report.ApplicationName },
                { "Event Application Version", report.ApplicationVersion },
            };

            // Runs after the dictionary is built; it uses indexer assignment, so it sets the two
            // extra keys without throwing if they already exist.
            AddLegacyProperties();

            // When the report carries a timestamp, the event is sent with that time instead of the
            // default the tracker would use.
            var timestamp = report.Id.TimestampUtc;

            if (timestamp != null)
            {
                _mixpanel.TrackEventAsync("Spotlight Error", timestamp.Value, eventProperties);
            }
            else
            {
                _mixpanel.TrackEventAsync("Spotlight Error", eventProperties);
            }

            void AddLegacyProperties()
            {
                eventProperties["Target Product Version"] = report.ApplicationVersion;
                // "Exception" holds the application name, or the provider name when the
                // application name is null.
                eventProperties["Exception"] = report.ApplicationName ?? report.ProviderName;
            }
        }

        /// <summary>
        /// The same dictionary, with the item count and algorithm, goes to both trackers.
        /// </summary>
        public void FileShredderUse(int itemsDeleted, string shredderAlgorithm)
        {
            var trackingParameters = new Dictionary<string, object> { { "items_deleted", itemsDeleted }, { "shredder_algorithm", shredderAlgorithm } };

            _mixpanel.TrackEventAsync("Spotlight File Shredder Use", trackingParameters);
            _aarrrFunnel.FeatureUsed("FileShredder", trackingParameters);
        }

        /// <summary>
        /// DownloadUri is converted to text, so a null URI throws before the event is sent.
        /// </summary>
        public void ComponentDownloadStart(InstallationInfo installationInfo)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                {"component", installationInfo.TrackingComponentName},
                {"download_url", installationInfo.DownloadUri.ToString()},
                {"reason", installationInfo.Reason.ToString()},
                {"acs_support", installationInfo.IsAzureCodeSigningSupported}
            };
            _mixpanel.TrackEventAsync("Spotlight Component Download Start", trackingProperties);
        }

        /// <summary>
        /// The error text is sent whether the download succeeded or failed; "type" alone records
        /// the outcome.
        /// </summary>
        public void ComponentDownloadEnd(InstallationInfo installationInfo, bool isSuccessfull, string error)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                {"component", installationInfo.TrackingComponentName},
                {"type", isSuccessfull ? "success" : "error"},
                {"error", error },
                {"reason", installationInfo.Reason.ToString()},
                {"acs_support", installationInfo.IsAzureCodeSigningSupported}
            };
            _mixpanel.TrackEventAsync("Spotlight Component Download End", trackingProperties);
        }

        public void ComponentInstallStart(InstallationInfo installationInfo)
        {
           var trackingProperties = new Dictionary<string, object>
            {
                {"component", installationInfo.TrackingComponentName},
                {"reason", installationInfo.Reason.ToString()},
                {"acs_support", installationInfo.IsAzureCodeSigningSupported}
            };
            _mixpanel.TrackEventAsync("Spotlight Component Install Start", trackingProperties);
        }

        /// <summary>
        /// Carries the installer exit code alongside success or error, the reason and the
        /// code-signing support flag.
        /// </summary>
        public void ComponentInstallEnd(InstallationInfo installationInfo, bool isSuccessfull, int exitCode, string error)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                {"component", installationInfo.TrackingComponentName},
                {"type", isSuccessfull ? "success" : "error"},
                {"exitCode", exitCode},
                {"error", error },
                {"reason", installationInfo.Reason.ToString()},
                {"acs_support", installationInfo.IsAzureCodeSigningSupported}            
            };
            _mixpanel.TrackEventAsync("Spotlight Component Install End", trackingProperties);
        }

        public void UpdateConsolidated(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Update Consolidated", parameters);
        }

        /// <summary>
        /// Each product dictionary must contain "product_name" and "category_name"; a missing key
        /// throws from the indexer.
        /// </summary>
        public void DriverUpdaterScan(int outdated_count, IReadOnlyList<IReadOnlyDictionary<string, string>> products, string resType = "success")
        {
            // Product lists are projected to anonymous objects with only those two fields, so
            // other entries in the input are not sent.
            var aarrrEventParameters = new Dictionary<string, object>
            {
                { "outdated_drivers_found", outdated_count },
                { "products", products
                    .Select(item => new
                    {
                        product_name = item["product_name"],
                        category_name = item["category_name"],
                    }).ToArray()
                }
            };

            // Only "error" and "cancel" are special: resType "cancel" gives Type_DS "success" and
            // Scan_Complete_DS "cancel"; "error" gives "error" and "complete"; anything else gives
            // "success" and "complete". The count key ends with a space and is sent exactly as
            // written.
            var mixpanelParameters = new Dictionary<string, object>
            {
                { "Type_DS", resType == "error" ? resType : "success" },
                { "Scan_Complete_DS", resType != "cancel" ? "complete" : resType },
                { "outdated_drivers_count ", outdated_count }
            };

            _mixpanel.TrackEventAsync("Spotlight Scan Driver Stop", mixpanelParameters);
            _aarrrFunnel.FeatureUsed("ScanDrivers", aarrrEventParameters);
        }

        public void DriverUpdaterScanStart()
        {
            _mixpanel.TrackEventAsync("Spotlight Scan Driver Start");
        }

        /// <summary>
        /// The funnel set carries the driver count; the _mixpanel set carries only the kind.
        /// </summary>
        public void DriverUpdaterUpdateRequested(int drivers_count, bool isUpdateAll)
        {
            var aarrrEventParameters = new Dictionary<string, object>
            {
                { "kind", isUpdateAll ? "update_all" : "update" },
                { "drivers_count", drivers_count }
            };

            var mixpanelEventParameters = new Dictionary<string, object>
            {
                { "Kind_DU", isUpdateAll ? "update_all" : "update" }
            };

            _mixpanel.TrackEventAsync("Spotlight Update Driver Request", mixpanelEventParameters);
            _aarrrFunnel.FeatureUsed("UpdateDriversRequest", aarrrEventParameters);
        }

        /// <summary>
        /// Each result dictionary must also contain "type", read with the indexer like the name
        /// fields.
        /// </summary>
        public void DriverUpdaterUpdateResult(int updated_count_fix, IReadOnlyList<IReadOnlyDictionary<string, string>> products_w_results, bool isUpdateAll, string resType)
        {
            var aarrrEventParameters = new Dictionary<string, object>
            {
                { "kind", isUpdateAll ? "update_all" : "update" },
                {
                    "products", products_w_results
                        .Select(item => new
                        {
                            product_name = item["product_name"],
                            category_name = item["category_name"],
                            type = item["type"]
                        }).ToArray()
                },
                { "drivers_count_fix", updated_count_fix }
            };

            var mixpanelEventParameters = new Dictionary<string, object>
            {
                { "Kind_DU", isUpdateAll ? "update_all" : "update" },
                { "Type_DU", resType},
                { "updated_drivers_count", updated_count_fix}
            };

            _mixpanel.TrackEventAsync("Spotlight Update Driver Results", mixpanelEventParameters);
            // Results are reported under the same funnel feature name as the request.
            _aarrrFunnel.FeatureUsed("UpdateDriversRequest", aarrrEventParameters);
        }

        /// <summary>
        /// Statistic fields are added only when the scan info has statistics; routing by start mode
        /// and profile happens in the two helpers.
        /// </summary>
        public void AvScanIssuesFixed(AvScanInfo scanInfo)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "scan_type", scanInfo.ScanProfile.ToString() },
                { "action_type", scanInfo.ActionOnDetection.ToString() },
                { "type", scanInfo.Status.ToString() }
            };

            if (scanInfo.Statistics != null)
            {
                // Passes the statistics dictionary to the tracking dictionary's Add overload that
                // accepts a dictionary.
                trackingProperties.Add(new Dictionary<string, object>
                {
                    { "malware_found", scanInfo.Statistics.MalwareFound },
                    { "files_scanned", scanInfo.Statistics.FilesScanned },
                    { "threats_fixed", scanInfo.Statistics.ThreatsFixed },
                    { "threats_quarantine", scanInfo.Statistics.ThreatsQuarantine },
                    { "threat_names", scanInfo.Statistics.ThreatNames },
                    { "rescue_medium_needed", scanInfo.Statistics.RescueMediumNeeded },
                    {"restart_required", scanInfo.Statistics.RestartRequired},
                });
            }

            // The same dictionary goes to both helpers, so neither may change it without the other
            // seeing the change.
            SendAvScanDataToMixpanel(scanInfo, trackingProperties);
            SendAvScanDataToAarrr(scanInfo, trackingProperties);
        }

        public void AvUpdateFinished(TelemetryAvUpdateFinishedArgs updateFinishedTelemetryArgs)
        {
            // The first key is the literal "UpdateResultId" produced by nameof; the others are
            // written as snake case.
            _mixpanel.TrackEventAsync("Spotlight AV Update Finished", new Dictionary<string, object>
            {
                [nameof(updateFinishedTelemetryArgs.UpdateResultId)] = updateFinishedTelemetryArgs.UpdateResultId,
                ["update_hang_detected"] = updateFinishedTelemetryArgs.UpdateHangDetected,

                ["previous_epp_sdk_version"] = updateFinishedTelemetryArgs.PreviousEppSdkVersion,
                ["previous_epp_engine_version"] = updateFinishedTelemetryArgs.PreviousEppEngineVersion,
                ["previous_epp_vdf_version"] = updateFinishedTelemetryArgs.PreviousEppVdfVersion,

                ["epp_sdk_version"] = updateFinishedTelemetryArgs.CurrentEppSdkVersion,
                ["epp_engine_version"] = updateFinishedTelemetryArgs.CurrentEppEngineVersion,
                ["epp_vdf_version"] = updateFinishedTelemetryArgs.CurrentEppVdfVersion
            });
        }

        public void AvDetection(AvDetectionArgs detectionArgs)
        {
            _mixpanel.TrackEventAsync("Spotlight AV Detection", new Dictionary<string, object>
            {
                { "detection_type", detectionArgs.DetectionType },
                { "threat_name", detectionArgs.ThreatName },
                { "domain", detectionArgs.Domain },
                { "categories", detectionArgs.Categories },
                { "trigger_name", detectionArgs.Trigger }
            });
        }

        /// <summary>
        /// Counts are sent as text, and the same dictionary goes to both trackers.
        /// </summary>
        public void QuarantineUsed(QuarantineUsedType type, int deleted, int restored, OperationResult result)
        {
            var trackingParameters = new Dictionary<string, object>
            {
                { "quarantine_type", type.ToString() },
                { "items_deleted", deleted.ToString() },
                { "items_restored", restored.ToString() },
                { "type", result.ToString() }
            };

            _aarrrFunnel.FeatureUsed("Quarantine", trackingParameters);
            _mixpanel.TrackEventAsync("Spotlight Quarantine", trackingParameters);
        }

        /// <summary>
        /// The parameters must contain "Update" and, for fresh installs, "Type"; a missing key
        /// throws from the indexer after the _mixpanel event has been sent.
        /// </summary>
        public void Install(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Install", parameters);

            // object.Equals is true only when the stored value is the string "no", so the funnel
            // install is recorded only for a fresh install, not an update.
            if (parameters["Update"].Equals("no"))
            {
                // The GdId is fetched only here, on this branch.
                _aarrrFunnel.Install(parameters["Type"].ToString(), _gdIdProvider.GetGdId());
            }
        }
        /// <summary>
        /// Requires a "Type" key, read with the indexer after the _mixpanel event has been sent.
        /// </summary>
        public void Uninstall(IReadOnlyDictionary<string, object> parameters)
        {
            _mixpanel.TrackEventAsync("Spotlight Uninstall", parameters);
            _aarrrFunnel.Uninstall(parameters["Type"].ToString());
        }

        /// <summary>
        /// Only the funnel receives feedback events; nothing goes to _mixpanel.
        /// </summary>
        public void FeedbackShown(string source, bool triggered)
        {
            _aarrrFunnel.FeedbackOpen(source, triggered);
        }

        public void CustomerFeedback(FeedbackSource source, bool triggered, int rating, string comments, bool complete)
        {
            // a customer feedback cannot have value 0 
            // only to access feedback there should be a 0 rating but not a 0 star 
            if (rating < 1)
            {
                rating = 1;  
            }
            // Clamps to 1..5: a rating of 0 is sent as 1 and a rating of 7 as 5.
            if (rating > 5)
            {
                rating = 5;
            }

            _aarrrFunnel.CustomerFeedback(source, triggered, rating, comments, complete);
        }

        /// <summary>
        /// "Autoconnect" is always the text "False", since false.ToString() produces it.
        /// </summary>
        public void VpnConnect(TelemetryVpnConnectionArgs args)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "VpnRegion", args.Id },
                { "Uri", args.Host },
                { "Port", args.Port },
                { "Protocol", args.Protocol },
                { "Autoconnect", false.ToString() }
            };

            // Latency is included only when positive, so a zero or negative reading is omitted.
            if (args.Latency > 0)
            {
                eventProperties.Add("Latency", args.Latency);
            }

            _mixpanel.TrackEventAsync("Spotlight VPN Connect", eventProperties);
        }

        public void VpnDisconnect()
        {
            _mixpanel.TrackEventAsync("Spotlight VPN Disconnect");
        }

        public void VpnTrafficLimitReached(TelemetryVpnTrafficEventArgs args)
        {
            // Both byte counts are sent as text.
            var eventProperties = new Dictionary<string, object>
            {
                { "Used Traffic (bytes)", args.UsedTraffic.ToString() },
                { "Traffic Limit (bytes)", args.TrafficLimit.ToString() }
            };

            _mixpanel.TrackEventAsync("Spotlight VPN Traffic Limit Reached", eventProperties);
        }

        public void VpnUpgradeClick(TelemetryVpnUpgradeClickArgs args)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "UI Button", args.ButtonName }
            };

            _mixpanel.TrackEventAsync("Spotlight VPN Upgrade Clicked", eventProperties);
        }

        /// <summary>
        /// One flag picks both the _mixpanel event and the funnel feature, and no properties are
        /// sent.
        /// </summary>
        public void FirewallUsed(bool turnedOn)
        {
            _mixpanel.TrackEventAsync(turnedOn ? "Spotlight Firewall On" : "Spotlight Firewall Off");
            _aarrrFunnel.FeatureUsed(turnedOn ? "FirewallTurnOn" : "FirewallTurnOff");
        }

        /// <summary>
        /// Both scan entry points share one helper and differ only in the event and feature names
        /// passed to it.
        /// </summary>
        public void SoftwareUpdaterScan(ScanResult result)
        {
            SoftwareUpdaterScan(result, "Spotlight SWU Scan", "SWUScan");
        }

        public void SoftwareUpdaterBackgroundScan(ScanResult result)
        {
            SoftwareUpdaterScan(result, "Spotlight SWU Background Scan", "SWUBackgroundScan");
        }

        /// <summary>
        /// Nothing is sent for a null or empty list.
        /// </summary>
        public void SoftwareUpdaterNewerVersionFound(IReadOnlyList<Product> products)
        {
            if (products == null || !products.Any())
            {
                return;
            }

            // Each product contributes two keys built from its Id; with Id "abc" they are
            // "abc_local_version" and "abc_latest_version". Two products with the same Id make
            // ToDictionary throw.
            var aarrrEventParameters = products.Select(product => new[]
            {
                new KeyValuePair<string, object>($"{product.Id}_local_version", product.ProductVersion.DisplayVersion),
                new KeyValuePair<string, object>($"{product.Id}_latest_version", product.AvailableProductVersion.DisplayVersion)
            })
            .SelectMany(data => data) // zip
            .ToDictionary(data => data.Key, data => data.Value); // convert to dictionary

            // Indexer assignment, so "apps" is set even if the map already held that key; it lists
            // the product Ids in input order.
            aarrrEventParameters["apps"] = products.Select(product => product.Id).ToList();

            // Only _mixpanel receives this event, despite the variable's name.
            _mixpanel.TrackEventAsync("Spotlight SWU Newer Version Found", aarrrEventParameters);
        }

        /// <summary>
        /// Uses shared constants for the names, while the background variant below passes literal
        /// names.
        /// </summary>
        public void SoftwareUpdaterUpdate(UpdateResult result, ExtendedProduct product)
        {
            SoftwareUpdaterUpdate(result, product, MixpanelEvents.SoftwareUpdaterUpdate, FeatureNames.SoftwareUpdaterUpdate);
        }

        public void SoftwareUpdaterBackgroundUpdate(UpdateResult result, ExtendedProduct product)
        {
            SoftwareUpdaterUpdate(result, product, "Spotlight SWU Background Update", "SWUBackgroundUpdate");
        }

        public void ContextMenuOpen(string source)
        {
            // nameof(source) yields "source", so the property key follows the parameter name;
            // renaming the parameter changes the sent key.
            var trackingProperties = CreateProperties(
               (nameof(source), source)
            );

            _mixpanel.TrackEventAsync("Spotlight Context Menu Open", trackingProperties);
        }

        public void ContextMenuClick(string source, string command)
        {
            var trackingProperties = CreateProperties(
               (nameof(source), source),
               (nameof(command), command)
            );

            _mixpanel.TrackEventAsync("Spotlight Context Menu Click", trackingProperties);
        }

        public void SystrayIconClick(string umbrellaState)
        {
            _mixpanel.TrackEventAsync("Spotlight Systray Icon Click", new Dictionary<string, object>
            {
                { "umbrella_state", umbrellaState }
            });
        }

        public void IdentityAssistantScanStart()
        {
            _mixpanel.TrackEventAsync("Spotlight Identity Assistant Scan Start");
        }

        /// <summary>
        /// Sends the reflected statistics directly as the event properties, with no nesting or
        /// extra fields.
        /// </summary>
        public void IdentityAssistantScanStop(DetailedScanStatistics statistics)
        {
            var statisticsProperties = statistics.GetType()
                .GetProperties()
                .ToDictionary(prop => prop.GetDataMember().Name, prop => prop.GetValue(statistics, null));

            _mixpanel.TrackEventAsync("Spotlight Identity Assistant Scan Stop", statisticsProperties);
        }

        /// <summary>
        /// Builds one statistics set, a flat _mixpanel copy with scan type and time, and a funnel
        /// set with the statistics nested under "stats".
        /// </summary>
        public void OptimizerScan(OptimizerSelection selection, TimeSpan scanTime, OptimizerStatistics statistics)
        {
            var aarrrEventParameters = new Dictionary<string, object>
            {
                { "space_to_free", statistics.Space },
                { "maintenance_issues", statistics.Issues },
                { "apps", statistics.Apps }
            };

            // The copy is taken before the extra keys are added, so the nested "stats" set stays
            // without them.
            var mixpanelEventParameters = new Dictionary<string, object>(aarrrEventParameters)
            {
                { "optimize_scan_type", selection.ToString().ToLower() },
                { "scan_time", (long)Math.Round(scanTime.TotalSeconds) }       // round and convert to int64
            };

            // Math.Round here uses banker's rounding: 2.5 s becomes 2 and 3.5 s becomes 4, unlike
            // the away-from-zero rounding of the scan durations.
            var aarrrParams = new Dictionary<string, object>
            {
                { "stats", aarrrEventParameters },
                { "optimize_scan_type", selection.ToString().ToLower() },
                { "scan_time", (long)Math.Round(scanTime.TotalSeconds) }        // round and convert to int64
            };

            _mixpanel.TrackEventAsync("Spotlight\u00A0Optimizer Scan", mixpanelEventParameters);
            _aarrrFunnel.FeatureUsed("OptimizerScan", aarrrParams);
        }

        /// <summary>
        /// Same layout as OptimizerScan, with fixed-item keys, "selection" and "fix_time"; the
        /// event name again uses a no-break space.
        /// </summary>
        public void OptimizerOptimize(OptimizerSelection selection, TimeSpan optimizeTime, OptimizerStatistics statistics)
        {
            var aarrrEventParameters = new Dictionary<string, object>
            {
                { "space_to_free_fixed", statistics.Space },
                { "maintenance_issues_fixed", statistics.Issues },
                { "applications_fixed", statistics.Apps }
            };

            var mixpanelEventParameters = new Dictionary<string, object>(aarrrEventParameters)
            {
                { "selection", selection.ToString().ToLower() },
                { "fix_time", (long)Math.Round(optimizeTime.TotalSeconds)}  // round and convert to int64
            };

            var aarrrParams = new Dictionary<string, object>
            {
                { "stats", aarrrEventParameters },
                { "selection", selection.ToString().ToLower() },
                { "fix_time", (long)Math.Round(optimizeTime.TotalSeconds)}  // round and convert to int64
            };

            _mixpanel.TrackEventAsync("Spotlight\u00A0Optimizer Optimize", mixpanelEventParameters);
            _aarrrFunnel.FeatureUsed("OptimizerOptimize", aarrrParams);
        }

        /// <summary>
        /// The same single-entry dictionary goes to both trackers.
        /// </summary>
        public void OptimizerUpsell(string buttonTitle)
        {
            var trackingParameters = new Dictionary<string, object>
            {
                { "upsell_button", buttonTitle }
            };
            _mixpanel.TrackEventAsync("Spotlight\u00A0Optimizer Rest Upsell", trackingParameters);
            _aarrrFunnel.FeatureUsed("OptimizerOptimizeRest", trackingParameters);
        }

        /// <summary>
        /// These service events carry no "Spotlight" prefix in their names.
        /// </summary>
        public void ServiceStartTimeoutDetected(string serviceName)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "serviceName", serviceName }
            };

            _mixpanel.TrackEventAsync("Service Start Timeout Detected", trackingProperties);
        }

        public void ServiceStartTimeoutHandled(string serviceName, TimeoutStartHandleType timeoutStartHandleType)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "serviceName", serviceName },
                { "type", timeoutStartHandleType.ToString() }
            };

            _mixpanel.TrackEventAsync("Service Start Timeout Handled", trackingProperties);
        }

        public void ServiceStartFailed(string serviceName)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "serviceName", serviceName }
            };

            _mixpanel.TrackEventAsync("Service Start Failed", trackingProperties);
        }

        /// <summary>
        /// The status is sent as its ServiceControllerStatus name.
        /// </summary>
        public void ServiceNotRunning(string serviceName, ServiceControllerStatus status)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "serviceName", serviceName }, { "status", status.ToString() }
            };

            _mixpanel.TrackEventAsync("Service Not Running", trackingProperties);
        }

        public void SchedulerError(Scheduler.Scheduler.SchedulerTimerState status, string errorMessage)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "status", status.ToString() }
            };

            // The error entry is omitted when no message is given.
            if (errorMessage != null)
            {
                eventProperties.Add("error", errorMessage);
            }

            _mixpanel.TrackEventAsync("Spotlight Scheduler Error", eventProperties);
        }

        /// <summary>
        /// The target list is sent as the list object itself, and the same dictionary goes to both
        /// trackers.
        /// </summary>
        public void GameOptimized(string gameTitle, int optimizedCount, List<string> targetList)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "game",  gameTitle},
                { "optimizations", optimizedCount },
                { "optimization_target", targetList }
            };

            _aarrrFunnel.FeatureUsed("GameBooster", trackingProperties);
            _mixpanel.TrackEventAsync("Spotlight Game Booster Optimize", trackingProperties);
        }

        public void GameOptimizationFlagChanged(GameOptimizationFlagSource source, GameOptimizationFlagType type, GameOptimizationFlagState state, string game)
        {
            // A null game is sent as an empty title.
            var gameTitle = game ?? string.Empty;

            var flagParams = new Dictionary<string, object>
            {
                { "source", source.ToString() },
                { "type", type.ToString() },
                { "game",  gameTitle}
            };

            // Only the on state gives the On event; every other state gives Off.
            var eventName = (state == GameOptimizationFlagState.on) ? "Spotlight Game Booster On" : "Spotlight Game Booster Off";

            _mixpanel.TrackEventAsync(eventName, flagParams);
        }

        public void GameBoosterGameListChanged(GameListType listType, GameListChangeSource source, GameListChangeType type, IEnumerable<string> items)
        {
            var eventName = GetGameBoosterEventName(listType);
            // List types not mapped by GetGameBoosterEventName send nothing.
            if (eventName == null)
            {
                return;
            }

            // The whitelist holds applications and the other lists hold games, so the items go
            // under "apps" or "games".
            var key = (listType == GameListType.whitelist) ? "apps" : "games";
            var trackingParameters = new Dictionary<string, object>
            {
                { "source", source.ToString() },
                { "type", type.ToString() },
                { key, items},
            };

            _mixpanel.TrackEventAsync(eventName, trackingParameters);
        }

        /// <summary>
        /// Enum-valued arguments are sent as text, while the timeframe goes as given; the same
        /// dictionary goes to both trackers.
        /// </summary>
        public void ProtectionModules(TelemetryProtectionModulesArgs args)
        {
            var trackingParameters = new Dictionary<string, object>
            {
                { "source", args.Source.ToString() },
                { "module", args.Module.ToString() },
                { "type", args.Result.ToString() },
                { "kind", args.Value.ToString() },
                { "timeframe", args.Timeframe }
            };

            _aarrrFunnel.FeatureUsed("Modules", trackingParameters);
            _mixpanel.TrackEventAsync("Spotlight Modules", trackingParameters);
        }

        public void LightModeConditionsCheck(string result)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "result", result }
            };

            _mixpanel.TrackEventAsync("Spotlight Light Mode Conditions Check", eventProperties);
        }

        /// <summary>
        /// The error text is added only on failure.
        /// </summary>
        public void EpSdkLicenseUpdate(bool isSuccessfull, string error)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "type", isSuccessfull ? "success" : "error" },
            };

            if (!isSuccessfull)
            {
                eventProperties.Add("error", error);
            }

            _mixpanel.TrackEventAsync("Spotlight EPSDK License Update", eventProperties);
        }

        public void EpSdkConnectionFailed(string error, string eppServiceStatus, string innerException)
        {
            // A null inner exception is sent as "N/A" so the property is always present.
            var eventProperties = new Dictionary<string, object>
            {
                { "error", error },
                { "inner_exception", innerException ?? "N/A" },
                { "epp_service_status", eppServiceStatus }
            };

            _mixpanel.TrackEventAsync("Spotlight EPSDK Connection Failed", eventProperties);
        }

        /// <summary>
        /// Duration is passed in milliseconds and sent unchanged.
        /// </summary>
        public void EpServiceStartAttempt(string result, long durationMs)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "result", result },
                { "duration_ms", durationMs }
            };

            _mixpanel.TrackEventAsync("Spotlight EPSDK Service Start Attempt", eventProperties);
        }

        public void Dispose()
        {
            // The exchange returns the previous flag, so only the first call, even among
            // concurrent callers, goes on to dispose.
            if (Interlocked.Exchange(ref _isDisposed, 1) == 1)
            {
                return;
            }

            // Only _mixpanel is disposed here.
            _mixpanel?.Dispose();
        }

        /// <summary>
        /// Returns null for any list type other than the three named, which the caller treats as
        /// nothing to send.
        /// </summary>
        private string GetGameBoosterEventName(GameListType listType)
        {
            switch (listType)
            {
                case GameListType.gameslist:
                    return "Spotlight Game Booster Added";
                case GameListType.exclusionlist:
                    return "Spotlight Game Booster Excluded";
                case GameListType.whitelist:
                    return "Spotlight Game Booster WhiteList Updated";
            }

            return null;
        }

        /// <summary>
        /// Returns the event name first and the screen property dictionary second, despite the
        /// tuple item names.
        /// </summary>
        private (string eventPrefix, Dictionary<string, object> eventName) GetShowScreenMixpanelParameters(string viewKey, string variation)
        {
            // Picks the first prefix the view key starts with; with no match FirstOrDefault yields
            // a tuple whose prefix and event are both null.
            var info = new[]
            {
                (prefix: "security_", mixpanelEvent: "Spotlight Security Show Screen"),
                (prefix: "privacy_", mixpanelEvent: "Spotlight Privacy Show Screen"),
                (prefix: "performance_", mixpanelEvent: "Spotlight Performance Show Screen"),
            }.FirstOrDefault(v => viewKey.StartsWith(v.prefix));

            // No matching prefix means the generic show-screen event.
            var eventPrefix = info.mixpanelEvent ?? "Spotlight Show Screen";

            // Example: "security_Firewall" leaves "Firewall"; with no prefix the length is 0 and
            // the whole key is kept.
            var screenWithoutPrefix = viewKey.Substring(info.prefix?.Length ?? 0);

            // The key is the prefix plus "screen", so "security_Firewall" gives "security_screen"
            // and an unprefixed "DriverFeatureOverview" gives "screen", since a null prefix adds
            // nothing.
            var screenInfo = new Dictionary<string, object>
            {
                { info.prefix + "screen", screenWithoutPrefix }
            };

            // Variation is sent only when it is neither null nor empty.
            if (!string.IsNullOrEmpty(variation))
            {
                screenInfo.Add("variation", variation);
            }

            return (eventPrefix: eventPrefix, eventName: screenInfo);
        }

        /// <summary>
        /// Counts and name lists come from FoundProducts and UnsupportedProducts; a null collection
        /// makes its entries null rather than zero or empty.
        /// </summary>
        private void SoftwareUpdaterScan(ScanResult result, string mixpanelEventName, string aarrrFeatureName)
        {
            // A product counts as outdated only when its state is NotUpToDate; any result state
            // other than Success is reported as "error".
            var trackingProperties = new Dictionary<string, object>
            {
                { "outdated_applications_found", result.FoundProducts?.Count(p => p.Value.ProductState == ProductState.NotUpToDate) },
                { "total_applications_found", result.FoundProducts?.Count },
                { "unsupported_applications_found", result.UnsupportedProducts?.Count },
                { "type", result.StateCode == ResultStateCode.Success ? "success" : "error" },
                { "outdated_applications", result.FoundProducts?.Where(p => p.Value.ProductState == ProductState.NotUpToDate).Select(p => p.Value.Name).ToList() },
                { "total_applications", result.FoundProducts?.Select(p => p.Value.Name).ToList() },
                { "unsupported_applications", result.UnsupportedProducts?.Select(p => p.Value.Name).ToList() },
            };

            _mixpanel.TrackEventAsync(mixpanelEventName, trackingProperties);
            _aarrrFunnel.FeatureUsed(aarrrFeatureName, trackingProperties);
        }

        /// <summary>
        /// Shared by foreground and background updates; the error fields are added only when the
        /// result carries an error.
        /// </summary>
        private void SoftwareUpdaterUpdate(UpdateResult result, ExtendedProduct product, string mixpanelEventName, string aarrrFeatureName)
        {
            var trackingProperties = new Dictionary<string, object>
            {
                { "application_fix_name", product.Name },
                { "type", result.StateCode == ResultStateCode.Success ? "success" : "error" },
                { "restart_required", result.RestartRequired },
            };

            if (result.Error != null)
            {
                trackingProperties["error_code"] = result.Error.Code;
                trackingProperties["error_message"] = result.Error.Message;
                // If Errors is null the whole chain short-circuits and the property is null; a
                // null item inside it yields a null code or message in the array.
                trackingProperties["error_sdk_errors_codes"] = result.Error.Errors?.Select(err => err?.Code).ToArray();
                trackingProperties["error_sdk_errors_descriptions"] = result.Error.Errors?.Select(err => err?.Message).ToArray();
            }

            _mixpanel.TrackEventAsync(mixpanelEventName, trackingProperties);
            _aarrrFunnel.FeatureUsed(aarrrFeatureName, trackingProperties);
        }

        /// <summary>
        /// Every message gets the common fields; listed triggers then add only their defined
        /// fields, and all other triggers send their parameters under a "trigger_param_" prefix.
        /// </summary>
        private Dictionary<string, object> GetMessageProperties(InProductMessage message)
        {
            var eventProperties = GetCommonMessageProperties(message);

            // A listed trigger with no case in GetCustomMessageProperties, such as
            // "rtp_reboot_needed", adds nothing, and its raw parameters are not sent either.
            if (TriggersWithDefinedProperties.Contains(message.Trigger.Name))
            {
                eventProperties.Add(GetCustomMessageProperties(message));
            }
            else
            {
                // Parameters named "device_id" in any case are left out. Example: IpAddress
                // becomes "trigger_param_IpAddressHash" carrying the hash instead of the address.
                message.Trigger.Parameters
                    .Where(param => !param.Key.Equals("device_id", StringComparison.OrdinalIgnoreCase))
                    .Select(param => Sanitize(param))
                    .ForEach(param => eventProperties.Add($"trigger_param_{param.Key}", param.Value));
            }

            return eventProperties;
        }

        /// <summary>
        /// Only the IP address parameter is changed: its key is renamed and its value replaced by
        /// the SHA-256 hash; every other pair is returned unchanged.
        /// </summary>
        private KeyValuePair<string, string> Sanitize(KeyValuePair<string, string> param)
        {
            // The comparison ignores case, so "ipaddress" and "IPADDRESS" are hashed too.
            if (param.Key.Equals("IpAddress", StringComparison.InvariantCultureIgnoreCase))
            {
                return new KeyValuePair<string, string>("IpAddressHash", _sha256HashProvider.ComputeHash(param.Value));
            }

            return param;
        }

        private Dictionary<string, object> GetCommonMessageProperties(InProductMessage message)
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "trigger_name", message.Trigger.Name }
            };
            
            // Campaign and variant names are added only when campaign info exists.
            if (message.CampaignInfo != null)
            {
                eventProperties["campaign_name"] = message.CampaignInfo.CampaignName;
                eventProperties["variant_name"] = message.CampaignInfo.VariantName;
            }

            return eventProperties;
        }

        /// <summary>
        /// Only the threat triggers below produce fields; every other trigger yields an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, object> GetCustomMessageProperties(InProductMessage message)
        {
            var customProperties = new Dictionary<string, object>();

            switch (message.Trigger.Name)
            {
                case "rtp_issues_detected":
                case "rtp_behavior_detection":
                case "malicious_download_blocked":
                    // A missing parameter is sent as an empty string, so the field is always
                    // present for these triggers.
                    customProperties.Add("threat_name", message.Trigger.Parameters.TryGetValue("MalwareName", out var threatName) ? threatName : string.Empty);
                    break;
                case "unsafe_website_blocked":
                    customProperties.Add("threat_type", message.Trigger.Parameters.TryGetValue("Type", out var threatType) ? threatType : string.Empty);
                    break;
            }

            return customProperties;
        }

        /// <summary>
        /// Custom-profile scans count as a separate feature; start modes other than scheduled and
        /// user send nothing to the funnel.
        /// </summary>
        private void SendAvScanDataToAarrr(AvScanInfo scanInfo, Dictionary<string, object> trackingProperties)
        {
            var featureName = scanInfo.ScanProfile == AvScanProfile.Custom ? "AVCustomScan" : "AVScan";

            if (scanInfo.StartMode == JobStartMode.scheduled)
            {
                _aarrrFunnel.FeatureScheduled(featureName, trackingProperties);
            }
            else if (scanInfo.StartMode == JobStartMode.user)
            {
                _aarrrFunnel.FeatureUsed(featureName, trackingProperties);
            }
        }

        private void SendAvScanDataToMixpanel(AvScanInfo scanInfo, Dictionary<string, object> trackingProperties)
        {
            // This default stays for any start mode other than user or scheduled.
            var eventName = "Spotlight AV Scan";

            // For both modes the Custom profile picks the custom event name and every other
            // profile the plain one; scheduled runs add "Scheduled".
            switch (scanInfo.StartMode)
            {
                case JobStartMode.user:
                    if (scanInfo.ScanProfile != AvScanProfile.Custom)
                    {
                        eventName = "Spotlight AV Scan";
                    }
                    else if (scanInfo.ScanProfile == AvScanProfile.Custom)
                    {
                        eventName = "Spotlight AV Custom Scan";
                    }
                    break;
                case JobStartMode.scheduled:
                    if (scanInfo.ScanProfile != AvScanProfile.Custom)
                    {
                        eventName = "Spotlight AV Scan Scheduled";
                    }
                    else if (scanInfo.ScanProfile == AvScanProfile.Custom)
                    {
                        eventName = "Spotlight AV Custom Scan Scheduled";
                    }
                    break;
            }

            _mixpanel.TrackEventAsync(eventName, trackingProperties);
        }

        #region Triggers With Defined Properties

        /// <summary>
        /// Triggers listed here send only their defined fields instead of their raw parameters; see
        /// GetMessageProperties.
        /// </summary>
        private static readonly string[] TriggersWithDefinedProperties =
        {
            "rtp_issues_detected",
            "rtp_reboot_needed",
            "rtp_rescue_medium_needed",
            "rtp_behavior_detection",
            "rtp_behavior_detection_allowed",
            "denied_domain_blocked",
            "unsafe_website_blocked",
            "domain_unblocked",
            "domain_allowed",
            "unsafe_connection_blocked",
            "malicious_download_blocked",
            "malicious_download_allowed",
        };
        #endregion

        /// <summary>
        /// Builds a read-only dictionary from key/value tuples; a repeated key makes ToDictionary
        /// throw.
        /// </summary>
        private static IReadOnlyDictionary<string, object> CreateProperties(params (string key, object value)[] properties) =>
            new ReadOnlyDictionary<string, object>(properties.ToDictionary(x => x.key, x => x.value));
    }
}
