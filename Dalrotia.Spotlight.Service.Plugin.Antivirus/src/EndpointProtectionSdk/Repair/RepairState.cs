/*
 * Persists repair state for RepairService. The attempt time, resume counter and reboot request
 * live in the Tasks settings section, and a flag file in the Windows Temp folder marks a reboot
 * that is still pending. RequireReboot and ResetRebootRequired keep the settings flag and the file
 * in step.
 */
#nullable enable

using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair;

[ExportEx(typeof(IRepairState))]
internal sealed class RepairState : IRepairState
{
    private static string PendingRebootFlagFileName =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Temp\Dalrotia.Spotlight.EppRepair.RebootPending");

    private readonly IFileSystemBackend _fileSystem;
    private readonly IProductFeatureSet _productFeatureSet;
    private readonly IGlobalSettings _settings;

    public RepairState(IFileSystemBackend fileSystemBackend, IProductFeatureSet productFeatureSet, IGlobalSettings settings)
    {
        _fileSystem = fileSystemBackend;
        _productFeatureSet = productFeatureSet;
        _settings = settings;
    }

    /// <summary>
    /// A null answer from Contains counts as disabled.
    /// </summary>
    public bool IsFeatureEnabled => _productFeatureSet.Contains("EppRepairFlowEnabled") ?? false;

    public Maybe<DateTime> LatestAttemptUtc
    {
        get => _settings.Read(SettingsSections.Tasks, "LastEppRepairAttempt", (DateTime?)default).AsMaybe();
        // Setting None deletes the key, so the getter then returns None again.
        set => value.Match(
            attempt => _settings.Write(SettingsSections.Tasks, "LastEppRepairAttempt", attempt),
            () => _settings.Delete(SettingsSections.Tasks, "LastEppRepairAttempt"));
    }

    public int ResumeFlowAttempt
    {
        get => _settings.Read(SettingsSections.Tasks, "EppResumeRepairCounter", 0);
        set => _settings.Write(SettingsSections.Tasks, "EppResumeRepairCounter", value);
    }

    public bool IsRebootRequired
    {
        get => _settings.Read(SettingsSections.Tasks, "EppRepairIsRebootRequired", false);
        private set => _settings.Write(SettingsSections.Tasks, "EppRepairIsRebootRequired", value);
    }

    /// <summary>
    /// The file is scheduled for deletion at reboot, so its absence after RequireReboot means a
    /// reboot has happened. It is also absent when no reboot was ever requested, which is why
    /// callers pair this with IsRebootRequired.
    /// </summary>
    public bool HasRebooted => !_fileSystem.FileExists(PendingRebootFlagFileName);

    private readonly ILogger _logger = LoggerFactory.GetLogger<RepairState>(Component.NotDefined);

    public void RequireReboot()
    {
        if (!_fileSystem.CreateFile(PendingRebootFlagFileName))
        {
            _logger.Warning("Could not create flag file.");
            return;
        }

        // Without a scheduled deletion the file would stay and HasRebooted would stay false, so
        // the reset removes the file and clears the flag instead.
        if (!_fileSystem.ScheduleDeleteAfterReboot(PendingRebootFlagFileName))
        {
            _logger.Warning("Could not schedule delete after reboot.");
            ResetRebootRequired();
            return;
        }

        // The settings flag is written last, only after both file steps succeed.
        IsRebootRequired = true;
        _logger.Information("Setting Required reboot regkey.");
    }

    public void ResetRebootRequired()
    {
        // The flag is cleared before the file is deleted, so no resume follows even when deleting
        // fails.
        IsRebootRequired = false;
        if (!_fileSystem.DeleteFile(PendingRebootFlagFileName))
        {
            _logger.Warning("Could not delete flag file.");
            return;
        }

        _logger.Information("Reset Resume repair state.");
    }
}
