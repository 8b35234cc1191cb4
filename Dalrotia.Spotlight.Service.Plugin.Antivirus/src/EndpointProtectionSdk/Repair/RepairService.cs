/*
 * Runs the endpoint protection repair, which reinstalls through the installer and shows
 * notifications for the outcome. RepairAsync is the on-demand entry point, gated by a feature flag
 * and a seven-day gap since the last attempt. StartAsync runs at service start and resumes a
 * repair that asked for a reboot, once that reboot has happened. A lock-guarded flag keeps the two
 * from running at the same time, and IRepairState carries the reboot request, attempt count and
 * last attempt time across restarts.
 */
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using DryIocAttributes;
using System;
using Dalrotia.Spotlight.Service.Core.Installer;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer;
using Dalrotia.Functional; 
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair;

[ExportEx(typeof(IRepairService))]
[ExportEx(typeof(IManagedService))]
internal class RepairService : IRepairService, IAsyncStartable
{
    /// <summary>
    /// InstallerFailed asks for another reboot while ResumeFlowAttempt is at most 2. A resumed run
    /// adds one when it reaches Installing, so the counter goes 0 on demand, then 1, 2 and 3, and
    /// the run at 3 ends with ShowRepairFailed.
    /// </summary>
    private const int MaxResumeRepairFlows = 2;

    private static readonly TimeSpan EppRepairThreshold = TimeSpan.FromDays(7);

    private readonly ILogger _logger = LoggerFactory.GetLogger<RepairService>(Component.Service);
    private readonly INotifications _notifications;
    private readonly IEndpointProtectionInstaller _installer;
    private readonly IClock _clock;
    private readonly IRepairState _repairState;
    private readonly object _repairStartedLock = new();
    private bool _repairStarted;

    public RepairService(INotifications notifications, IClock clock, IRepairState repairState, IEndpointProtectionInstaller installer)
    {
        _notifications = notifications;
        _clock = clock;
        _repairState = repairState;
        _installer = installer;
    }

    public async Task RepairAsync(CancellationToken ct)
    {
        // A call made while another run is in progress returns at once; it is not queued.
        if (!TrySetRepairStarted()) return;
        // On-demand repair is skipped while a post-reboot resume is pending, which leaves that run
        // to StartAsync.
        if (ShouldInitRepairFlow() && !ShouldResumeAfterReboot())
        {
            _logger.Information("Starting on-demand repair");
            _repairState.ResumeFlowAttempt = 0;
            await Execute(ct);
        }

        ResetRepairStarted();
    }

    public async Task StartAsync(CancellationToken ct)
    {
        if (!TrySetRepairStarted()) return;

        if (ShouldResumeAfterReboot())
        {
            _logger.Information("Resuming repair after reboot");
            await Execute(ct);
        }

        ResetRepairStarted();
    }

    private async Task Execute(CancellationToken ct)
    {
        try
        {
            var repairProgressHandler = new RepairProgressHandler(HandleStepChanged);
            var result = await _installer.InstallAsync(repairProgressHandler.Handler, ct, InstallationReason.Repair);
            _logger.Information("EPP installation result: {Result}", result);
            // Results not listed below show no notification; they get only the log line.
            switch (result)
            {
                case InstallationResult.Success:
                    _notifications.ShowSuccess();
                    break;
                case InstallationResult.InvalidLicense:
                    _notifications.ShowRepairFailed();
                    break;
                case InstallationResult.SuccessRebootRequired:
                case InstallationResult.Restarting:
                    _notifications.ShowRebootRequired();
                    break;
                case InstallationResult.InstallerFailed:
                {
                    if (_repairState.ResumeFlowAttempt <= MaxResumeRepairFlows)
                    {
                        _repairState.RequireReboot();
                        _notifications.ShowRebootRequired();
                    }
                    else
                    {
                        _notifications.ShowRepairFailed();
                    }
                    break;
                }
            }
        }
        catch (Exception e)
        {
            // Any exception, including cancellation, is logged and swallowed, so RepairAsync and
            // StartAsync still reach the flag reset.
            _logger.Error(e, "Error");
        }
    }
    
    private void HandleStepChanged(InstallationProgressStep step)
    {
        if (step == InstallationProgressStep.Downloading)
        {
            OnDownloadStarted();   
        }

        if (step == InstallationProgressStep.Installing)
        {
            OnInstallationStarted();
        }
    }

    private bool ShouldResumeAfterReboot()
    {
        return _repairState.IsRebootRequired && _repairState.HasRebooted;
    }

    private bool ShouldInitRepairFlow()
    {
        if (!_repairState.IsFeatureEnabled)
        {
            _logger.Debug("Epp Repair feature is not enabled.");
            return false;
        }

        // With no attempt recorded, DateTime.MinValue makes the gap far larger than seven days, so
        // the first repair is allowed.
        var lastRepairAttempt = _repairState.LatestAttemptUtc.ValueOr(DateTime.MinValue);
        if (_clock.UtcNow - lastRepairAttempt < EppRepairThreshold)
        {
            _logger.Debug("Epp Repair was already recently triggered.");
            return false;
        }

        return true;
    }

    private bool TrySetRepairStarted()
    {
        lock (_repairStartedLock)
        {
            if (_repairStarted) return false;
            // The assignment yields true, so the caller both sets the flag and learns that it won.
            return _repairStarted = true;
        }
    }

    private void ResetRepairStarted()
    {
        lock (_repairStartedLock)
        {
            _repairStarted = false;
        }
    }

    private void OnDownloadStarted()
    {
        _logger.Information("Download started");
        // Don't show any popup here as the flow may never reach installation state
    }

    private void OnInstallationStarted()
    {
        _logger.Information("Installation started");

        // The reboot state is cleared here, once installation actually begins, so a later service
        // start does not resume the same flow again.
        if (ShouldResumeAfterReboot())
        {
            _repairState.ResetRebootRequired();
            _repairState.ResumeFlowAttempt++;
        }

        _notifications.ShowRepairInProgress();
        // ShouldInitRepairFlow compares against this timestamp, so runs that never reach
        // Installing do not start the seven-day wait.
        _repairState.LatestAttemptUtc = _clock.UtcNow;
    }
}
