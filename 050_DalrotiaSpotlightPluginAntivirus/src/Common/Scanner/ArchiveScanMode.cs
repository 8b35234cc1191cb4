namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// All is 0, so a default-initialised mode scans every archive type.
    /// </summary>
    public enum ArchiveScanMode
    {
        All = 0,
        Default = 1,
        UseExcludedArchiveTypes = 2,
        Full = 3,
        ScanAllArchives = 4,
        ScanWithExclusions = 5,
        ScanWithoutExclusions = 6
    }
}
