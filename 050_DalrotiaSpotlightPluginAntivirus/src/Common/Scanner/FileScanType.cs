namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// Smart is 0 and is the value a default-initialised field holds.
    /// </summary>
    public enum FileScanType
    {
        Smart = 0, // only scan relevant files
        AllFiles = 1, // scan all files
        Automatic = 2,
        All = 3,
        ScanAllFiles = 4
    }
}
