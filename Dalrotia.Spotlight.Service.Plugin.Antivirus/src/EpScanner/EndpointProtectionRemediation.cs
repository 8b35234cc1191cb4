/*
 * Counts real-time protection remediations in progress: each malware-detected event adds one and
 * each remediation-finished event removes one. StatusChanged is raised as Remediating when the
 * count goes from 0 to 1, and as Finished when it returns to 0. Every detection also restarts a
 * ten-minute one-shot timer. If that timer elapses, the count is forced to zero and Finished is
 * raised, so the status can return to Finished even when fewer finish events arrive than
 * detections. The counter is only touched through Interlocked calls, and the timer's check, stop
 * and start steps share one lock.
 */
using System;
using System.Reactive;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    internal sealed class EndpointProtectionRemediation : IRemediation
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<EndpointProtectionRemediation>(Component.PluginAntivirus);
        private static readonly TimeSpan FallbackFinishStatusInterval = TimeSpan.FromMinutes(10);
        private readonly object _timerLock = new object();
        private readonly IOneShotTimer _fallBackFinishStatusTimer;
        /// <summary>
        /// Detections not yet matched by a finish event; only changed through Interlocked, so
        /// handlers firing on different threads cannot lose updates.
        /// </summary>
        private long _activeRemediationsCount;

        public EndpointProtectionRemediation(IRealTimeProtectionApi realTimeProtectionApi, IOneShotTimer fallBackFinishStatusTimer)
        {
            _fallBackFinishStatusTimer = fallBackFinishStatusTimer;
            _fallBackFinishStatusTimer.Elapsed += OnFallBackTimerElapsed;
            realTimeProtectionApi.MalwareDetected += OnMalwareDetected;
            realTimeProtectionApi.RemediationFinished += OnRemediationFinished;
        }

        public event EventHandler<RemediationStatusEventArgs> StatusChanged;

        public RemediationStatus GetStatus()
        {
            return Interlocked.Read(ref _activeRemediationsCount) > 0 ? RemediationStatus.Remediating : RemediationStatus.Finished;
        }

        private void OnRemediationFinished(object sender, RemediationItem e)
        {
            _logger.Debug("Remediation finished for {FilePath}", e.FilePath);
            // Only the call that brings the count to exactly 0 raises Finished: two detections
            // followed by two finishes give 1, then 0, and one event. If the fallback timer has
            // already reset the count, a later finish takes it to -1 and raises nothing.
            if (Interlocked.Decrement(ref _activeRemediationsCount) == 0)
            {
                StatusChanged?.Invoke(this, new RemediationStatusEventArgs { Status = RemediationStatus.Finished });
                StopTimer();
            }
        }

        private void OnMalwareDetected(object sender, RtpScanItem e)
        {
            _logger.Debug("Malware detected for {FilePath}", e.FilePath);
            // Only the first detection after an idle period (0 to 1) raises Remediating; later
            // detections just push the fallback deadline back.
            if (Interlocked.Increment(ref _activeRemediationsCount) == 1)
            {
                StatusChanged?.Invoke(this, new RemediationStatusEventArgs { Status = RemediationStatus.Remediating });
            }

            // Restarted on every detection, so the fallback fires ten minutes after the last
            // detection rather than the first.
            RestartTimer();
        }

        private void StopTimer()
        {
            lock (_timerLock)
            if (_fallBackFinishStatusTimer.IsRunning)
            {
                _fallBackFinishStatusTimer.Stop();
            }
        }

        private void RestartTimer()
        {
            // Holding the lock keeps this check, stop and start from interleaving with StopTimer
            // running on another thread.
            lock (_timerLock)
            {
                if (_fallBackFinishStatusTimer.IsRunning)
                {
                    _fallBackFinishStatusTimer.Stop();
                }

                _fallBackFinishStatusTimer.Start(FallbackFinishStatusInterval);
            }
        }

        private void OnFallBackTimerElapsed(object sender, EventArgs e)
        {
            _logger.Debug("Remediation status fallback timer elapsed.");
            // Resets the count no matter how many finishes are outstanding. GetStatus then reports
            // Finished, and the next detection raises Remediating again.
            Interlocked.Exchange(ref _activeRemediationsCount, 0);
            StatusChanged?.Invoke(this, new RemediationStatusEventArgs { Status = RemediationStatus.Finished });
        }
    }
}
