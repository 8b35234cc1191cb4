/*
 * Starts an updater executable while sending a start event and arranging a matching end event. The
 * start event is sent asynchronously through AsyncTracker. An end event is then postponed into
 * storage in the executable's folder. If that works, a tracker process is launched for the
 * executable and the postponed event file before the update process starts. Afterwards the method
 * decides whether to send the end event itself, records weekly attempt statistics, and adds
 * exit-code properties. TrackingTimeout bounds each wait on telemetry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Statistics;
using DryIocAttributes;
using Serilog;
using IProcessStarter = Dalrotia.Spotlight.Common.Updater.Utils.IProcessStarter;

namespace Dalrotia.Spotlight.Common.Updater.Tracking
{
    [ExportEx(typeof(ITrackedProcessStarter))]
    internal class TrackedProcessStarter : ITrackedProcessStarter
    {
        private readonly IProcessStarter _processStarter;

        private readonly IMixpanelEventTracker _eventTracker;

        private readonly IMixpanelEventTrackerFactory _eventTrackerFactory;

        private readonly IUnsentEventsTracker _unsentEventsTracker;

        private readonly IUpdateTrackerStarter _updateTrackerStarter;

        private readonly ITaskRunner _taskRunner;

        private readonly IWeeklyUpdateStats _weeklyUpdateStats;

        private readonly ILogger _logger = LoggerFactory.GetLogger<TrackedProcessStarter>();

        /// <summary>
        /// Caps both the wait for the start event and the wait for the postponed end event to be
        /// sent; the internal setter allows it to be changed inside the assembly.
        /// </summary>
        public TimeSpan TrackingTimeout { get; internal set; } = TimeSpan.FromSeconds(15);

        /// <summary>
        /// How long ShouldTrackEndEvent waits on the tracker process before the end event is
        /// handled here.
        /// </summary>
        public TimeSpan InitializationTimeout { get; internal set; } = TimeSpan.FromSeconds(3);

        public TrackedProcessStarter(IProcessStarter processStarter, IMixpanelEventTracker eventTracker, IMixpanelEventTrackerFactory eventTrackerFactory, IUnsentEventsTracker unsentEventsTracker, IUpdateTrackerStarter updateTrackerStarter, ITaskRunner taskRunner, IWeeklyUpdateStats weeklyUpdateStats)
        {
            _processStarter = processStarter;
            _eventTracker = eventTracker;
            _eventTrackerFactory = eventTrackerFactory;
            _unsentEventsTracker = unsentEventsTracker;
            _updateTrackerStarter = updateTrackerStarter;
            _taskRunner = taskRunner;
            _weeklyUpdateStats = weeklyUpdateStats;
        }

        public Maybe<IProcess> TryStartProcess(FileInfo fileInfo, string args, Dictionary<string, object> trackingProperties, IDictionary<string, string> envVariables)
        {
            // Disposing AsyncTracker removes its completion handler, so the handler does not
            // outlive this call even if tracking never completes.
            using (var tracker = new AsyncTracker(_eventTracker))
            {
                // Only starts sending; completion is awaited later, so postponing the end event
                // and launching the tracker overlap with it.
                tracker.TrackEventAsync("Spotlight Update Start", trackingProperties);
                // The end event is written next to the executable; an empty or null path means no
                // end event can be arranged.
                var canPostpone = TryCreatePostponedEndEvent(fileInfo.DirectoryName, trackingProperties, out var postponedEndEventPath);
                if (!canPostpone)
                {
                    // Without a postponed event there is nothing to send later, so this path waits
                    // for the start event, starts the update and never records an end event.
                    tracker.WaitForTrackingCompleted(TrackingTimeout);
                    return TryStartUpdateProcess(fileInfo, args, envVariables);
                }

                // The tracker is launched before the update process and receives the executable's
                // full path and the postponed event file.
                var updateTrackerProcess = _updateTrackerStarter.TryStartFor(fileInfo.FullName, postponedEndEventPath);
                // The start event gets up to TrackingTimeout to finish before the update process
                // launches; the wait also ends on timeout.
                tracker.WaitForTrackingCompleted(TrackingTimeout);

                var updateProcess = TryStartUpdateProcess(fileInfo, args, envVariables);
                // Trace: tracker started and update started but still running means no exit code,
                // so the result is false. With no tracker, the result is true only if the update
                // has already exited.
                var trackEndEvent = ShouldTrackEndEvent(updateProcess, updateTrackerProcess);

                // The tracker handle is disposed whether or not the end event is sent here.
                updateTrackerProcess.MatchSome(proc => proc.Dispose());

                // When false, the postponed event file is left as written and no attempt end is
                // recorded.
                if (!trackEndEvent)
                {
                    return updateProcess;
                }

                // Both branches return the assigned value only to satisfy Match. For example, exit
                // code 3 stores "Exit Code" = 3 and records a failed attempt; only 0 counts as
                // success.
                TryGetExitCode(updateProcess).Match(exitCode =>
                {
                    _weeklyUpdateStats.TrackAttemptEnd(UpdaterType.SpotlightUpdater, exitCode == 0);
                    return trackingProperties["Exit Code"] = exitCode;
                }, () =>
                {
                    _weeklyUpdateStats.TrackAttemptEnd(UpdaterType.SpotlightUpdater, false);
                    return trackingProperties["Exit Code Unavailable"] = true;
                });

                // Sends the postponed end event with the caller's dictionary, which now holds the
                // exit-code entries. The wait returns after TrackingTimeout even if sending has
                // not finished.
                _taskRunner.RunOnThreadPoolThread(() => _unsentEventsTracker.TrackUnsentEventsAsync(postponedEndEventPath, trackingProperties)).Wait(TrackingTimeout);
                return updateProcess;
            }
        }

        private Maybe<IProcess> TryStartUpdateProcess(FileInfo file, string args, IDictionary<string, string> envVariables)
        {
            return _processStarter.WithFile(file).WithArguments(args).WithEnvironmentVariables(envVariables).TryStart();
        }

        private bool TryCreatePostponedEndEvent(string targetFolder, IReadOnlyDictionary<string, object> additionalProperties, out string postponedEventPath)
        {
            postponedEventPath = null;
            using (var eventTracker = _eventTrackerFactory.CreateWithStorage(targetFolder))
            {
                postponedEventPath = eventTracker.PostponeEvent("Spotlight Update End", additionalProperties);
                return !string.IsNullOrEmpty(postponedEventPath);
            }
        }

        private bool ShouldTrackEndEvent(Maybe<IProcess> updateProcess, Maybe<IUpdateTrackerProcess> trackerProcess)
        {
            return trackerProcess.Match(trackerProc =>
            {
                var processes = updateProcess.Select(proc => (proc, trackerProc));
                // The pairing only runs the check when both processes exist. A missing update
                // process gives true, so the end event is sent with "Exit Code Unavailable".
                // Otherwise the result is true only when the tracker wait returns false and the
                // update has already exited.
                return processes.Select(procs => !procs.Item2.WaitForTrackedProcess(InitializationTimeout) && TryGetExitCode(procs.Item1.AsMaybe()).HasValue()).ValueOr(true);
            }, () => TryGetExitCode(updateProcess).HasValue());
        }
        
        /// <summary>
        /// An exit code is returned only for a process that has exited; reading HasExited or
        /// ExitCode may throw, and any exception is logged and turned into None.
        /// </summary>
        private Maybe<int> TryGetExitCode(Maybe<IProcess> process)
        {
            try
            {
                var query = process.Where(proc => proc.HasExited);
                return query.Select(proc => proc.ExitCode);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to get exit code from update process");
                return Maybe.None;
            }
        }

        /// <summary>
        /// Turns the tracker's TrackingCompleted notification into a blocking wait with a timeout;
        /// each instance serves one event.
        /// </summary>
        private class AsyncTracker : IDisposable
        {
            private readonly IMixpanelEventTracker _eventTracker;

            private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(false);

            public AsyncTracker(IMixpanelEventTracker eventTracker)
            {
                _eventTracker = eventTracker;
            }

            public void TrackEventAsync(string eventName, IReadOnlyDictionary<string, object> additionalProperties)
            {
                // Subscribing before sending ensures a completion raised during the send call
                // still sets the reset event.
                _eventTracker.TrackingCompleted += OnTrackingCompleted;
                _eventTracker.TrackEventAsync(eventName, additionalProperties);
            }

            public void WaitForTrackingCompleted(TimeSpan timeout)
            {
                // The return value is ignored, so a timeout is treated the same as completion.
                _resetEvent.Wait(timeout);
            }

            public void Dispose()
            {
                _eventTracker.TrackingCompleted -= OnTrackingCompleted;
                _resetEvent.Dispose();
            }

            private void OnTrackingCompleted(object sender, EventArgs args)
            {
                // The handler removes itself so only the first notification is handled; Dispose
                // removes it again, which covers the case where no notification arrived.
                _eventTracker.TrackingCompleted -= OnTrackingCompleted;
                _resetEvent.Set();
            }
        }
    }
}
