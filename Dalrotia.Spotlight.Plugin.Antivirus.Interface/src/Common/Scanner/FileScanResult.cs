namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// Clean is 0, so a default-initialised result reads as clean.
    /// </summary>
    public enum FileScanResult
    {
        Clean = 0,
        Infected = 1,
        Excluded = 2,
        Error = 3,
        Repaired = 4,
        // The names the service's scan progress counts the engine's results by; skipped files are
        // the excluded ones.
        CLEAN = Clean,
        CLEAN_MALWARECOOKIE = 6,
        INFECTED = Infected,
        SKIPPED = Excluded
    }
}
