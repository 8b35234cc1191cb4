/*
 * Holds in-product messages in a queue and decides when each one may be shown, raising Ready,
 * Skipped or Suppressed for it. Add asks a per-trigger inserter where a job goes, which may also
 * replace an existing job. CheckQueue then takes the last pending job and works out how long it
 * must still wait since the last notification closed, or since installation. If time remains, it
 * arms the main timer, whose Elapsed calls CheckQueue again. Otherwise it marks the job ready.
 * RemoveShown stores the close time that later waits are measured from, and every access to the
 * queue locks _jobQueue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Logging.Extensions;
using Dalrotia.Spotlight.Service.Core.Notifications.Config;
using Dalrotia.Spotlight.Service.Core.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(IScheduler))]
    public class Scheduler : IScheduler
    {
        /// <summary>
        /// Minimum time that must have passed since the last close, or since installation, before a
        /// job of each type is shown. For example, a Moderate job needs 30 minutes. A type not
        /// listed here makes GetTotalWaitTime throw.
        /// </summary>
        public static readonly IReadOnlyDictionary<ScheduleType, TimeSpan> MinWaitTimes = new ReadOnlyDictionary<ScheduleType, TimeSpan>(
            new Dictionary<ScheduleType, TimeSpan>()
            {
                {ScheduleType.ModerateLow, TimeSpan.FromDays(6)},
                {ScheduleType.Moderate, TimeSpan.FromMinutes(30)},
                {ScheduleType.High, TimeSpan.FromMinutes(1)},
                {ScheduleType.Highest, TimeSpan.Zero},
                {ScheduleType.Product, TimeSpan.Zero},
                {ScheduleType.CampaignInformational, TimeSpan.Zero },
                {ScheduleType.CampaignPromotional, TimeSpan.Zero }
            });

        /// <summary>
        /// Wait used for the two RTP triggers when their own notification closed less than this
        /// long ago.
        /// </summary>
        private static readonly TimeSpan RtpIssuesDetectedMinWaitTimeOverride = TimeSpan.FromSeconds(5);

        private readonly IConfigurationProvider _configurationProvider;
        private readonly IGlobalSettings _settings;
        private readonly ISleepResistantTimer _timer;
        private readonly ISleepResistantTimer _delayedCheckQueueTimer;
        private readonly IEventTracker _eventTracker;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly INotificationInserterFactory _notificationInserterFactory;
        /// <summary>
        /// Guarded by locking the list itself. Its order matters, because the last entry that is
        /// not ready becomes the next job.
        /// </summary>
        private readonly List<InProductMessageJob> _jobQueue = new List<InProductMessageJob>();
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<Scheduler>(Component.Service);
        /// <summary>
        /// Guards _timerStarted so that Stop is only called on a timer that was started.
        /// </summary>
        private readonly object _timerLock = new object();
        private bool _timerStarted;
        /// <summary>
        /// A 0/1 flag set through Interlocked so that only one CheckQueue runs at a time.
        /// </summary>
        private int _checkingQueue;

        public event EventHandler<InProductMessageEventArgs> Ready;

        public event EventHandler<SkipInProductMessageEventArgs> Skipped;

        public event EventHandler<InProductMessageEventArgs> Suppressed;

        public Scheduler(
            IConfigurationProvider configurationProvider,
            IGlobalSettings settings,
            ISleepResistantTimer timer,
            IEventTracker eventTracker,
            ISpotlightInstallationDate spotlightInstallationDate,
            INotificationInserterFactory notificationInserterFactory,
            ISleepResistantTimer delayedCheckQueueTimer)
        {
            _configurationProvider = configurationProvider;
            _settings = settings;
            _timer = timer;
            _eventTracker = eventTracker;
            _spotlightInstallationDate = spotlightInstallationDate;
            _notificationInserterFactory = notificationInserterFactory;
            _delayedCheckQueueTimer = delayedCheckQueueTimer;

            // When the main timer fires it is stopped before the recheck, so _timerStarted stays
            // accurate. The delayed timer only triggers a recheck.
            _timer.Elapsed += (s, e) => { StopTimer(); CheckQueue(); };
            _delayedCheckQueueTimer.Elapsed += (s, e) => CheckQueue();
        }

        public void Add(InProductMessage message)
        {
            // This configuration is stored in the job and compared again in MarkAsReady.
            var configuration = _configurationProvider.GetConfiguration(message.Trigger);

            if (!configuration.Enabled)
            {
                _logger.Verbose("Skipping notification item due to disabled state: {Trigger}", message.Trigger.Name);
                OnSkipped(message, SkipReason.Disabled);
                return;
            }

            var insertFunc = _notificationInserterFactory.Create(message.Trigger);

            InProductMessageJob replacedJob;
            bool inserted;
            lock (_jobQueue)
            {
                _logger.Verbose("Inserting new notification item in queue : {Trigger}", message.Trigger.Name);

                // The inserter may reject the job, or accept it and hand back a job it displaced
                // through replacedJob.
                inserted = insertFunc.Insert(new InProductMessageJob(message, configuration), _jobQueue, out replacedJob);
            }
            
            if (inserted)
            {
                _eventTracker.InProductMessageEnqueued(message);
                // Gives a second check two seconds later. CheckQueue stops this timer once it
                // finds a job.
                _delayedCheckQueueTimer.Start(TimeSpan.FromSeconds(2));
                if (replacedJob != null)
                {
                    _logger.Verbose("Skipping replaced notification item : {Trigger}", replacedJob.Message.Trigger.Name);
                    OnSkipped(replacedJob.Message, SkipReason.Replaced);
                }
            }
            else
            {
                _logger.Verbose("Notification skipped : {Trigger}", message.Trigger.Name);
                OnSkipped(message, SkipReason.NotInserted);
            }

            // Runs whether or not the insert succeeded, so a rejected message still lets existing
            // jobs progress.
            CheckQueue();
        }

        public void RemoveCancelled(InProductMessage message)
        {
            _logger.Verbose("Removing cancelled notification item : {Trigger}", message.Trigger.Name);

            Remove(message);

            CheckQueue();
        }

        public void RemoveShown(InProductMessage message)
        {
            _logger.Verbose("Removing shown notification item : {Trigger}", message.Trigger.Name);

            Remove(message);
            // The close time is written after removal, so waits for the remaining jobs start
            // counting from now.
            UpdateLastNotificationCloseTime(message.Trigger.Name);

            CheckQueue();
        }

        private void UpdateLastNotificationCloseTime(string triggerName)
        {
            // The RTP triggers also record a close time of their own, and the general close time
            // is written for every trigger.
            if (triggerName == "rtp_issues_detected" || triggerName == "multiple_rtp_issues_detected")
            {
                _settings.Write(SettingsSections.Notifications, "LastRtpIssuesNotificationCloseTime", DateTime.Now);
            }

            _settings.Write(SettingsSections.Scheduler, "LastNotificationCloseTime", DateTime.Now);
        }

        private void Remove(InProductMessage message)
        {
            lock (_jobQueue)
            {
                // Removes every job whose message equals this one, including duplicates.
                _jobQueue.RemoveAll(job => job.Message.Equals(message));
            }
        }

        private void CheckQueue()
        {
            _logger.Verbose("Checking notifications queue...");

            // A call that loses this race returns without checking. After Add, the two-second
            // delayed timer still gives a later check.
            if (Interlocked.CompareExchange(ref _checkingQueue, 1, 0) != 0)
            {
                _logger.Verbose("Another thread is already checking the queue");
                return;
            }

            try
            {
                if (GetNextJob().TryGetValue(out var job))
                {
                    _logger.Verbose("Next job pending : {Trigger}", job.Message.Trigger.Name);

                    // A job has been found, so from here the main timer or MarkAsReady takes over
                    // and the delayed check is no longer needed.
                    _delayedCheckQueueTimer.Stop();

                    var remainingWaitTime = GetRemainingWaitTime(job);
                    // The job stays pending and the timer callback re-runs this whole check when
                    // it fires.
                    if (remainingWaitTime != TimeSpan.Zero)
                    {
                        _logger.Verbose("Remaining waiting time : {WaitingTime}", remainingWaitTime.ToString());

                        RestartTimer(remainingWaitTime);
                        return;
                    }

                    MarkAsReady(job);
                }
                else
                {
                    _logger.Verbose("There is no new job");
                }
            }
            finally
            {
                // Reset in finally so that an exception cannot leave the flag set and block all
                // later checks.
                Interlocked.Exchange(ref _checkingQueue, 0);
            }
        }

        private Maybe<InProductMessageJob> GetNextJob()
        {
            var messagesToSuppress = new List<InProductMessage>();

            InProductMessageJob nextJob;
            lock (_jobQueue)
            {
                var pendingJobs = _jobQueue.Where(job => !job.Ready).ToList();
                if (!pendingJobs.Any())
                {
                    _logger.Verbose("No pending queue items.");
                    return Maybe.None;
                }

                var readyJobs = _jobQueue.Where(job => job.Ready).ToList();
                // While a job is ready, a new one is chosen only if a pending job has a higher
                // ScheduleType in enum order. In that case every ready job is removed and
                // suppressed. For example, a ready Moderate job with a pending Highest job is
                // suppressed. With equal types nothing happens.
                if (readyJobs.Any())
                {
                    var maxPendingScheduleType = pendingJobs.Max(job => job.Configuration.ScheduleType);
                    var maxReadyScheduleType = readyJobs.Max(job => job.Configuration.ScheduleType);

                    if (maxPendingScheduleType > maxReadyScheduleType)
                    {
                        readyJobs.ForEach(job => { messagesToSuppress.Add(job.Message); });
                        _jobQueue.RemoveAll(job => messagesToSuppress.Contains(job.Message));
                    }
                    else
                    {
                        _logger.Verbose("No jobs with higher prio.");
                        return Maybe.None;
                    }
                }

                // At this point no ready job is left in the queue, so this picks the last pending
                // entry, which is never null because pendingJobs was not empty.
                nextJob = _jobQueue.Except(readyJobs).LastOrDefault();
            }

            // The events are raised after the lock is released, so handlers never run while the
            // queue is locked.
            messagesToSuppress.ForEach(message => Suppressed?.Invoke(this, new InProductMessageEventArgs(message)));
            return nextJob;
        }

        private void MarkAsReady(InProductMessageJob queuedJob)
        {
            // Set before the configuration check, so the job counts as ready in GetNextJob whether
            // it is raised or skipped.
            queuedJob.Ready = true;

            var configuration = _configurationProvider.GetConfiguration(queuedJob.Message.Trigger);

            var message = queuedJob.Message;

            // If the configuration changed since Add, the job is skipped instead of shown.
            if (configuration.Equals(queuedJob.Configuration))
            {
                message.ContentSource = configuration.ContentSource;
                message.CampaignInfo = queuedJob.Configuration.CampaignInfo;
                // Types at or above Product in enum order get High priority, and all others get
                // Low.
                message.Priority = queuedJob.Configuration.ScheduleType >= ScheduleType.Product ? Priority.High : Priority.Low;

                _logger.Verbose("Job ready : {Trigger}", queuedJob.Message.Trigger.Name);
                Ready?.Invoke(this, new InProductMessageEventArgs(message));
            }
            else
            {
                _logger.Verbose("Job skipped due to configuration change : {Trigger}", queuedJob.Message.Trigger.Name);

                OnSkipped(message, SkipReason.ConfigurationChanged);
            }
        }

        private TimeSpan GetRemainingWaitTime(InProductMessageJob job)
        {
            TimeSpan baseTime;
            TimeSpan minWaitTime;

            var triggerName = job.Message.Trigger.Name;
            if (triggerName == "rtp_issues_detected" || triggerName == "multiple_rtp_issues_detected")
            {
                // RTP triggers measure only from their own last close and ignore the installation
                // time.
                baseTime = GetTimeSinceLastRtpIssuesNotificationClosed();
                minWaitTime = GetWaitTimeForRtpIssuesDetectedNotification();
            }
            else
            {
                baseTime = GetDefaultBaseTime();
                minWaitTime = GetTotalWaitTime(job.Configuration.ScheduleType);
            }

            // Example: a Moderate job needs 30 minutes and the base is 10 minutes, so 20 minutes
            // remain. A base equal to or above the minimum gives zero.
            return baseTime > minWaitTime ? TimeSpan.Zero : minWaitTime - baseTime;
        }

        private TimeSpan GetDefaultBaseTime()
        {
            // Without an installation date MaxValue is used, so the close time decides. The base
            // is the smaller elapsed time, so the more recent event counts. Example: installed 2
            // days ago and never closed gives 2 days, so a ModerateLow job still waits 4 days.
            var installationTime = _spotlightInstallationDate.ElapsedTime.ValueOr(TimeSpan.MaxValue);
            var notificationTime = GetTimeSinceLastNotificationClosed();

            return notificationTime < installationTime ? notificationTime : installationTime;
        }

        private static TimeSpan GetTotalWaitTime(ScheduleType scheduleType)
        {
            if (!MinWaitTimes.TryGetValue(scheduleType, out var totalWaitTime))
            {
                // Reached for any ScheduleType that has no entry in MinWaitTimes.
                throw new ArgumentException($"Invalid argument {scheduleType}", nameof(scheduleType));
            }

            return totalWaitTime;
        }

        private TimeSpan GetTimeSinceLastNotificationClosed()
        {
            // Defaults to MinValue when nothing was ever closed, which makes the elapsed time very
            // large so it never limits the wait.
            var lastNotificationCloseTime = _settings.Read(SettingsSections.Scheduler, "LastNotificationCloseTime", DateTime.MinValue);
            return DateTime.Now - lastNotificationCloseTime;
        }

        private TimeSpan GetTimeSinceLastRtpIssuesNotificationClosed()
        {
            var lastNotificationCloseTime = _settings.Read(SettingsSections.Notifications, "LastRtpIssuesNotificationCloseTime", DateTime.MinValue);
            return DateTime.Now - lastNotificationCloseTime;
        }

        private TimeSpan GetWaitTimeForRtpIssuesDetectedNotification()
        {
            var timeSinceLastClose = GetTimeSinceLastRtpIssuesNotificationClosed();
            // Example: closed 3 seconds ago gives a minimum of 5 seconds, so the remaining wait is
            // 2 seconds. Closed 10 seconds ago gives the Product value, which is zero, so there is
            // no wait.
            return timeSinceLastClose < RtpIssuesDetectedMinWaitTimeOverride
                ? RtpIssuesDetectedMinWaitTimeOverride
                : GetTotalWaitTime(ScheduleType.Product);
        }

        private void OnSkipped(InProductMessage message, SkipReason skipReason)
            => Skipped?.Invoke(this, new SkipInProductMessageEventArgs(message, skipReason));

        private void RestartTimer(TimeSpan interval)
        {
            lock (_timerLock)
            {
                // Stopping first makes the new interval replace any wait already pending.
                if (_timerStarted)
                {
                    _timer.Stop();
                }

                _timer.Start(interval);
                _timerStarted = true;
            }
        }

        private void StopTimer()
        {
            lock (_timerLock)
            {
                // Already stopped, so nothing is done and Stop is not called again.
                if (!_timerStarted)
                {
                    return;
                }

                _timer.Stop();
                _timerStarted = false;
            }
        }
    }
}
