/*
 * Names the stages and outcomes of an installation.
 */
namespace Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common
{
    public enum InstallationStatus
    {
        NotInstalled,
        AlreadyInstalled,
        Installing,
        Success,
        SuccessRestartRequired,
        DownloadFailed,
        Error,
        ErrorRestartRequired,
        Cancelled = 10,
        /// <summary>
        /// Equals Success (3), as Failed equals Error (6), so a switch cannot case both names.
        /// </summary>
        Installed = Success,
        Failed = Error
    }
}
