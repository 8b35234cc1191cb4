namespace Dalrotia.Spotlight.Service.Core.Installer
{
    /// <summary>
    /// Restart and error outcomes are kept apart.
    /// </summary>
    public enum InstallationResult
    {
        Success,
        SuccessRestartRequired,
        AlreadyInstalled,
        DownloadFailed,
        Error,
        ErrorRestartRequired,
        Cancelled,
        GenericError = Error,
        Cancellation = Cancelled,
        RebootRequired = SuccessRestartRequired
    }
}
