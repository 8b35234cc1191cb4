/*
 * Lists the antivirus actions that can sit behind a password, with alias names that share the same
 * values.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public enum AntivirusPwdProtected
    {
        SnoozeGuard,
        SnoozeMailGuard,
        SnoozeWebGuard,
        OpenConfig,
        CreateJob,
        QuarantineRestore,
        QuarantineDelete,
        QuarantineRescan,

        // The names the older engine's configuration (039) maps to its wire names.
        SnoozeMailguard = SnoozeMailGuard,
        SnoozeWebguard = SnoozeWebGuard,
        OpenConfiguration = OpenConfig,
        CreateScheduledJob = CreateJob,
        /// <summary>
        /// QuarantineManager equals QuarantineRestore (5), so a switch cannot have a case for both.
        /// ToString on a shared value may return either name.
        /// </summary>
        QuarantineManager = QuarantineRestore,
        QuarantineManagerDelete = QuarantineDelete,
        QuarantineManagerRescan = QuarantineRescan
    }
}
