namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// Running is 0, unlike ScanRunStatus where Running is 1; the two must be mapped by name, not
    /// by number.
    /// </summary>
    public enum ScanStatus
    {
        Running = 0,
        Stopped = 1,
        Finished = 2,
        Error = 3,
        Paused = 4,
        PreparingToPause = 5,
        // The names the service's scan states read the engine's end of a scan by.
        Aborted = Stopped,
        Completed = Finished
    }
}
