namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    /// <summary>
    /// Names of the commands an NCP message reports when the user closes it.
    /// </summary>
    internal static class NcpWellKnownCommandNames
    {
        public const string RedX = "RedX";
        public const string Close = "Close";
        public const string RemindMeLater = "RemindMeLater";
        public const string DoNotRemindMeAgain = "DoNotRemindMeAgain";
        public const string LicenseUpdated = "LicenseUpdated";
    }
}
