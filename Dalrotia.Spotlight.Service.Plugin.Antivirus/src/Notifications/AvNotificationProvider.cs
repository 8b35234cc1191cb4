/*
 * Turns antivirus events into notification triggers. The constructor subscribes to the action
 * handler's domain events, and it subscribes to the rescue-medium status event only when the
 * protection SDK is reported installed. Each domain handler logs, then gives the task runner a
 * callback that raises a trigger carrying the domain on a thread-pool thread. Rescue-medium
 * triggers are raised the same way but after a fixed delay.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    internal sealed class AvNotificationProvider : BaseNotificationProvider
    {
        private readonly IProtectionModulesStatus _status;
        private readonly ITaskRunner _taskRunner;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AvNotificationProvider>(Component.Antivirus);

        public AvNotificationProvider(
            IProtectionModulesStatus status,
            IEndpointProtectionInfo endpointProtectionInfo,
            IAvNotificationActionHandler actionHandler,
            ITaskRunner taskRunner)
        {
            // _status must be assigned before SubscribeToStatusEvents, which attaches to it.
            _status = status;
            if (endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                SubscribeToStatusEvents();
            }

            actionHandler.DomainUnblocked += OnDomainUnblocked;
            actionHandler.DomainAllowed += OnDomainAllowed;
            // Unsafe-connection approvals reuse OnDomainAllowed, so they produce the same
            // domain_allowed trigger as a plain allow.
            actionHandler.AllowedAccessToUnsafeConnection += OnDomainAllowed;
            actionHandler.MaliciousDownloadAllowed += OnAllowedMaliciousDownload;
            _taskRunner = taskRunner;
        }

        private void SubscribeToStatusEvents()
        {
            _status.RescueMediumNeeded += OnRescueMediumNeeded;
        }
        
        private void OnDomainUnblocked(object sender, DomainEventArgs args)
        {
            _logger.Information("Triggering domain unblocked notification for domain {Domain}", args.Domain);
            // The trigger is built and raised inside the task runner's callback instead of on the
            // thread that raised the domain event.
            _taskRunner.StartOnThreadPoolThread(() => RaiseTriggerCreated(Trigger.Create("domain_unblocked", new Dictionary<string, string>
            {
                { "Domain", args.Domain }
            })));
        }

        private void OnDomainAllowed(object sender, DomainEventArgs args)
        {
            _logger.Information("Triggering domain allowed notification for domain {Domain}", args.Domain);
            _taskRunner.StartOnThreadPoolThread(() => RaiseTriggerCreated(Trigger.Create("domain_allowed", new Dictionary<string, string>
            {
                { "Domain", args.Domain }
            })));
        }

        private void OnAllowedMaliciousDownload(object sender, DomainEventArgs args)
        {
            // The trigger name goes into the log as a structured property and is also used as the
            // trigger's name below.
            _logger.Information("Triggering {TriggerName} notification for {Domain}", "malicious_download_allowed", args.Domain);
            _taskRunner.StartOnThreadPoolThread(() => RaiseTriggerCreated(Trigger.Create("malicious_download_allowed", new Dictionary<string, string>
            {
                { "Domain", args.Domain }
            })));
        }

        private void OnRescueMediumNeeded(object sender, EventArgs e)
        {
            _logger.Information("Triggering rescue medium needed notification");
            RaiseTriggerCreatedDelayedAsync("rtp_rescue_medium_needed");
        }
        
        /// <summary>
        /// The delay defaults to 3000 ms and is awaited with CancellationToken.None, so no token
        /// can cancel it once it is scheduled. The trigger carries only its name.
        /// </summary>
        private void RaiseTriggerCreatedDelayedAsync(string triggerName, int delayMilliSeconds = 3000)
        {
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                await _taskRunner.Delay(TimeSpan.FromMilliseconds(delayMilliSeconds), CancellationToken.None);
                RaiseTriggerCreated(Trigger.Create(triggerName));
            });
        }
    }
}
