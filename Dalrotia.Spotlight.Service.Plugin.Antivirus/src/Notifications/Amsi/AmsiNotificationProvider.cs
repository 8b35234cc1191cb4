/*
 * Turns AMSI detection events into "amsi_detection" notification triggers and tracks the triggers
 * that are still pending. A detection with no malware name, or one that IPreviousAmsiDetections
 * marks as a duplicate, is dropped. Any other detection is added to the pending list and raised. A
 * trigger leaves the list when the base notification flow calls back ready, cancelled or closed.
 * When the detection module stops running, every pending trigger is removed and raised as
 * cancelled.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.Amsi
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using DryIocAttributes;
    using Spotlight.Plugin.Antivirus.Interface.Arguments;
    using Spotlight.Plugin.Antivirus.Interface.Common;
    using Plugin.Interface.Notifications;
    using Serilog;

    [ExportEx(typeof(INotificationProvider))]
    internal class AmsiNotificationProvider : BaseNotificationProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AmsiNotificationProvider>(Component.Plugins);

        /// <summary>
        /// Triggers raised but not yet ready, cancelled or closed. Only these are cancelled when
        /// the detection module stops running.
        /// </summary>
        private readonly SynchronizedCollection<Trigger> _pendingNotifications = new SynchronizedCollection<Trigger>();
        private readonly IPreviousAmsiDetections _previousAmsiDetections;
        private readonly IProtectionModulesStatus _status;

        public AmsiNotificationProvider(
            IAmsiApi amsiApi,
            IPreviousAmsiDetections previousAmsiDetections,
            IProtectionModulesStatus status)
        {
            // Both event subscriptions are made here, so events are handled as soon as the object
            // is constructed.
            amsiApi.AmsiDetection += OnAmsiDetection;
            _previousAmsiDetections = previousAmsiDetections;
            _status = status;
            _status.StatusChanged += ProtectionModulesStatusChanged;
        }

        public override void OnReady(Trigger t)
        {
            _pendingNotifications.Remove(t);
        }

        public override void OnCancelled(Trigger t)
        {
            _pendingNotifications.Remove(t);
        }

        public override void OnClosed(Trigger t)
        {
            _pendingNotifications.Remove(t);
        }

        private void OnAmsiDetection(object sender, AmsiDetection e)
        {
            _logger.Debug("Detected AMSI: {@Detection}", e);

            // Returns before the duplicate check, so a detection with no name is never recorded as
            // a previous detection.
            if (e.MalwareNames.Count == 0)
            {
                _logger.Error("Expected at least 1 malware name. But had: {NumberOfMalwareNames}", e.MalwareNames.Count);
                return;
            }

            // With several names, only the first one goes into the trigger parameters.
            if (e.MalwareNames.Count > 1)
            {
                _logger.Warning(
                    "Expected 1 malware name. But had: {NumberOfMalwareNames}. Using first one: {MalwareName}",
                    e.MalwareNames.Count,
                    e.MalwareNames[0]);
            }

            // IsDuplicate also records the detection's hash, so the same data arriving again
            // shortly afterwards is filtered out.
            if (_previousAmsiDetections.IsDuplicate(e))
            {
                _logger.Debug("Filtered out duplicate notification");
                return;
            }

            var trigger = Trigger.Create(
                "amsi_detection",
                new Dictionary<string, string>
                {
                    ["DataFile"] = e.DataFile,
                    ["MalwareName"] = e.MalwareNames[0]
                });

            // Added before raising, so a ready, cancelled or closed callback that follows the
            // raise finds the trigger and removes it.
            _pendingNotifications.Add(trigger);
            RaiseTriggerCreated(trigger);

            _logger.Debug("Raised new notification");
        }

        private void ProtectionModulesStatusChanged(object sender, EventArgs e)
        {
            // First throws if the status list has no Detection module. Any status other than
            // Running cancels the pending triggers.
            var detectionModule = _status.GetStatus().First(m => m.Module == AntivirusModule.Detection);
            if (detectionModule.Status != AntivirusModuleStatus.Running)
            {
                // Iterates over a ToArray snapshot, so removing items inside the loop does not
                // disturb the enumeration.
                foreach (var trigger in _pendingNotifications.ToArray())
                {
                    _pendingNotifications.Remove(trigger);
                    RaiseTriggerCancelled(trigger);
                }

                _logger.Debug("Guard disabled. Cancelled pending notifications");
            }
        }
    }
}
