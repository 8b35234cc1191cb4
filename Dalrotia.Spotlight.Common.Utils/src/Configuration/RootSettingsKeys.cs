/*
 * Root-level setting keys; all but one come from nameof and match their identifiers exactly.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration
{
    public static class RootSettingsKeys
    {
        public const string Backend = nameof(Backend);

        public const string DebugUrl = nameof(DebugUrl);

        public const string LogFileLevel = nameof(LogFileLevel);

        public const string UploadErrorReports = nameof(UploadErrorReports);

        public const string UploadAllErrorReports = nameof(UploadAllErrorReports);

        public const string ResolveEnabled = nameof(ResolveEnabled);

        /// <summary>
        /// The stored text capitalises "AV", so it differs from the constant name and stays fixed
        /// if the constant is renamed.
        /// </summary>
        public const string UseAvDummyScan = "UseAVDummyScan";

        public const string VpnSimulateScan = nameof(VpnSimulateScan);

        public const string PwmDashboard = nameof(PwmDashboard);

        public const string BreachMonitorBackend = nameof(BreachMonitorBackend);

        public const string TestStartPage = nameof(TestStartPage);
    }
}
