/*
 * Shows behavior-based malware detections as notifications and applies the user's answer. Each
 * detection from the protection modules becomes an rtp_behavior_detection trigger, stored under
 * its detection id in a concurrent dictionary. An allow or close action removes that entry and
 * reports the matching reaction back to the protection modules. The dictionary links the two
 * paths, so each detection id is notified and answered at most once while it is pending.
 */
using System;
using System.Collections.Concurrent;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(INotificationActionHandler))]
    class BehaviorBasedDetectionNotificationProvider : BaseNotificationProvider, INotificationActionHandler
    {
        private const string AllowCommand = "behavior_detection_allow";
        private const string CloseNotificationCommand = "behavior_detection_closeNotification";
        private readonly IProtectionModulesStatus _protectionModules;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<BehaviorBasedDetectionNotificationProvider>();
        private readonly ConcurrentDictionary<string, Trigger> _pendingNotifications = new ConcurrentDictionary<string, Trigger>();
        
        public BehaviorBasedDetectionNotificationProvider(IProtectionModulesStatus protectionModules)
        {
            protectionModules.MalwareBehaviorDetected += OnMalwareBehaviorDetected;
            _protectionModules = protectionModules;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // Only the command is checked here; Handle ignores a missing or unknown detection id.
            return action.Command == AllowCommand || action.Command == CloseNotificationCommand;
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            var detectionId = action.Parameters["Id"]?.ToString();
            if (detectionId is null) return;

            // TryRemove makes the first action for an id win: a second click, or an id never
            // announced, finds no entry and is ignored. The entry is gone even if the reaction
            // below fails, so that detection cannot be answered again here.
            if (_pendingNotifications.TryRemove(detectionId, out var notificationTrigger))
            {
                _logger.Information("Applying action {Action} to behavior detection with id {DetectionId}", action.Command, detectionId);
                try
                {
                    switch (action.Command)
                    {
                        case AllowCommand:
                            _protectionModules.ReactOnBehaviorDetection(detectionId, DetectionAction.Allow);
                            
                            //to trigger updating of notifications in UI which are currently active
                            RaiseTriggerCreated(Trigger.Create("rtp_behavior_detection_allowed"));
                            break;
                        case CloseNotificationCommand:
                            // Closing the notification still reports a reaction, so the protection
                            // modules get an answer for the detection in both cases.
                            _protectionModules.ReactOnBehaviorDetection(detectionId, DetectionAction.NotifyOnly);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the reaction call are logged and not rethrown, so they do not
                    // leave Handle.
                    _logger.Error(ex, "Failed to set action {Action} for behavior detection.", action.Command);
                }
            }
        }

        private void OnMalwareBehaviorDetected(object sender, BehaviorBasedDetectionItem e)
        {
            _logger.Information("Triggering behavior based detection notification: {@Detection}", e);

            var trigger = Trigger.Create("rtp_behavior_detection", new System.Collections.Generic.Dictionary<string, string>
            {
                {"Id", e.Id},
                {"Malware", e.Malware},
                {"File", e.File},
                {"Parent", e.Parent},
                {"Trigger", e.Trigger}
            });
            
            // TryAdd refuses an id that is already pending, so a repeated detection with the same
            // id raises no second notification until the first one is answered.
            if(_pendingNotifications.TryAdd(e.Id, trigger))
                RaiseTriggerCreated(trigger);
        }
    }
}
