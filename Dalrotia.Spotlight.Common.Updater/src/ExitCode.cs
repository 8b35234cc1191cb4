namespace Dalrotia.Spotlight.Common.Updater;

public enum ExitCode
{
    /// <summary>
    /// Alias of NoUpdateAvailable, so both have the value 0.
    /// </summary>
    ServiceExitCode = NoUpdateAvailable,

    NoUpdateAvailable = 0,
    UpdateAvailable = 1,
    Ok = 2,

    /// <summary>
    /// The names the runner returns: no update found or installed (and every service run) is
    /// Success, a found update UpdatesAvailable, installed updates UpdatesInstalled.
    /// </summary>
    Success = NoUpdateAvailable,
    UpdatesAvailable = UpdateAvailable,
    UpdatesInstalled = Ok,

    // if some UI application is running
    UiApplicationRunning = 4,

    /// <summary>
    /// Negative values are failures; zero and positive values are normal outcomes.
    /// </summary>
    UnhandledException = -1,

    AssemblyVerificationFailed = -2,
    Error = -3,
    DownloadError = -4,
    FileVerificationError = -5,
    InvalidVersion = -6,
}
