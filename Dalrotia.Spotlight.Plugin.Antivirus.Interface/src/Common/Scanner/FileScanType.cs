namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// Smart is 0 and is the value a default-initialised field holds.
    /// </summary>
    public enum FileScanType
    {
        Smart = 0, // only scan relevant files
        AllFiles = 1, // scan all files
        // The names the service's scan settings use for the engine's two.
        Automatic = Smart,
        All = AllFiles,
        ScanAllFiles = AllFiles
    }
}
