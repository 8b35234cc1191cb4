/*
 * Reschedules the message sync after failed attempts with a doubling back-off, keeping the
 * back-off state in _retryInfo between calls. A success clears that state. A failure either
 * reschedules a one-shot sync or, once the interval has reached the 128 minute cap, stops
 * rescheduling until a later UTC day.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync
{
    [ExportEx(typeof(IMtsSyncOutcomeMessageHandler))]
    internal sealed class RetryHandler : IMtsSyncOutcomeMessageHandler
    {
        private readonly INcpTaskScheduler _scheduler;

        private readonly IClock _clock;

        private readonly TimeSpan _minRetryInterval = TimeSpan.FromMinutes(2);

        private readonly TimeSpan _maxRetryInterval = TimeSpan.FromMinutes(128);

        private readonly ILogger _logger = LoggerFactory.GetLogger<RetryHandler>(Component.Ncp);

        /// <summary>
        /// None while no retry series is running; otherwise the time of the first failure in the
        /// series and the last interval used.
        /// </summary>
        private Maybe<(DateTime retryTime, TimeSpan interval)> _retryInfo = Maybe<(DateTime retryTime, TimeSpan interval)>.None;

        public RetryHandler(INcpTaskScheduler scheduler, IClock clock)
        {
            _scheduler = scheduler;
            _clock = clock;
        }

        public void Handle(MtsSyncOutcomeMessage outcome)
        {
            if (outcome.IsSuccessful)
            {
                ResetRetry();
                _logger.Debug("Skipping reschedule of message sync as sync was successful");
                return;
            }

            var utcNow = _clock.UtcNow;

            // Trace: successive failures give delays of 2, 4, 8, 16, 32, 64 and 128 minutes, and
            // the eighth failure finds 128 stored and skips rescheduling.
            _retryInfo
                .Where(lastRetryInfo => lastRetryInfo.interval >= _maxRetryInterval)
                .Match(lastRetryInfo => ResetRetryOnNextDay(utcNow, lastRetryInfo.retryTime),
                       () => RescheduleNextSync(utcNow));
        }

        private void RescheduleNextSync(DateTime utcNow)
        {
            var next = GetNextRetryDateTime(utcNow);
            var rescheduleResult = _scheduler.Reschedule(ScheduleTaskData.ScheduleType.OneShot, next);

            _logger.Debug("Rescheduling message sync (new due date: {NextSync}) {RescheduleResult}", next.ToLocalTime(), rescheduleResult ? "succeeded" : "failed");

            if (rescheduleResult)
            {
                // The stored time is carried over, so it stays at the first failure. With no
                // state, the seed interval of 1 minute doubles to the 2 minutes just scheduled. A
                // failed reschedule leaves the state unchanged, so the next failure tries the same
                // delay.
                var (dateTime, timeSpan) = _retryInfo.ValueOr((utcNow, TimeSpan.FromMinutes(1)));
                _retryInfo = (dateTime, GetMultipliedTimeSpan(timeSpan));
            }
        }

        private void ResetRetry()
        {
            _retryInfo = Maybe<(DateTime retryTime, TimeSpan interval)>.None;
        }

        private void ResetRetryOnNextDay(DateTime utcNow, DateTime lastRetryDateTime)
        {
            // Compares calendar dates only. Once today's date is past the first failure's, the
            // state is cleared so the next failure starts again at 2 minutes, though this call
            // still schedules nothing.
            if (utcNow.Date > lastRetryDateTime.Date)
            {
                ResetRetry();
            }

            _logger.Debug("Skipping reschedule of message sync as it has reached the max retry interval of {MaxRetryInterval} minutes", _maxRetryInterval.TotalMinutes);
        }

        private DateTime GetNextRetryDateTime(DateTime utcNow)
        {
            return _retryInfo.MatchOrDefault(lastRetry => utcNow.Add(GetMultipliedTimeSpan(lastRetry.interval)), utcNow.Add(_minRetryInterval));
        }

        private static TimeSpan GetMultipliedTimeSpan(TimeSpan timeSpan)
        {
            return TimeSpan.FromTicks(timeSpan.Ticks * 2);
        }
    }
}
