namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Actions that can require a password, checked through GetPasswordProtection.
    /// </summary>
    public enum AntivirusPwdProtected
    {
        SnoozeGuard,
        SnoozeMailGuard,
        SnoozeWebGuard,
        OpenConfig,
        CreateJob,
        QuarantineRestore,
        QuarantineDelete,
        QuarantineRescan
    }
}
