/*
 * Holds the names of the settings the NCP plugin reads from its settings section.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services {
    using Dalrotia.Oxygen.Common;

    public static class NcpSettingsNames {
        /// <summary>
        /// nameof makes each key equal to its field's identifier, so renaming a field changes the
        /// stored key.
        /// </summary>
        public const string UserActivityNoIpmSeconds = nameof(UserActivityNoIpmSeconds);
        public const string UserActivityAllowedIdleSeconds = nameof(UserActivityAllowedIdleSeconds);
        public const string UserActivityUpdateSeconds = nameof(UserActivityUpdateSeconds);
        public const string UserActivityNotificationIdleSeconds = nameof(UserActivityNotificationIdleSeconds);
        public const string LastUserActivityNotificationShownTime = nameof(LastUserActivityNotificationShownTime);

        /// <summary>
        /// Reuses the Oxygen config names, so the setting key and the configuration key it is
        /// copied into are the same string.
        /// </summary>
        public static readonly string ShowNcpAlertInline = OxygenConfigNames.ShowNcpAlertInline;
        public static readonly string MaxStorageSizeMB = OxygenConfigNames.MaxStorageSizeMB;
        /// <summary>
        /// Readonly fields rather than constants, so callers read the values at run time instead of
        /// having them copied in at build.
        /// </summary>
        public static readonly string SpocServer = "SpocServer";
        public static readonly string MtsServer = "MtsServer";
        public static readonly string NcpServer = "NcpServer";
        /// <summary>
        /// Values under these keys are read as whole seconds.
        /// </summary>
        public static readonly string ClientTimeout = "ClientTimeoutSec";
        public static readonly string BackendTimeout = "BackendTimeoutSec";
        public static readonly string ConnectDelay = "ConnectDelaySec";
        public static readonly string TelemetryRetryCount = "TelemetryRetryCount";
        public static readonly string TelemtryServers = "TelemetryServers";
        public static readonly string CaptureProductEventUri = OxygenConfigNames.CaptureProductEventUri;
    }
}
