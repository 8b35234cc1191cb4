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
        RebootRequired = SuccessRestartRequired,
        // The endpoint protection installer and its repair flow (Service.Plugin.Antivirus) read the results under these names.
        SuccessRebootRequired = SuccessRestartRequired,
        RestartNeeded = SuccessRestartRequired,
        InstallCancelled = Cancelled,
        InstallerFailed = Error,
        InvalidLicense = Cancelled + 1,
        Restarting = Cancelled + 2
    }
}
