/*
 * Update results for IAntivirusUpdater. The numbering differs from Common.Update.UpdateResult,
 * where 3 means UpdateAlreadyRunning, not InternalError.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater
{
    public enum UpdateResult
    {
        Success = 0,
        RebootRequired = 1,
        DownloadError = 2,
        InternalError = 3,
        None = 4,
        Failed = 5,
        DownloadFailed = 6,
        RestartRequired = 7,
        InternetConnection = 8
    }
}
