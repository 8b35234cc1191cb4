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

        // The names the service's scan settings use for the engine's three modes.
        Full = All,
        ScanAllArchives = All,
        ScanWithExclusions = UseExcludedArchiveTypes,
        ScanWithoutExclusions = Default
    }
}
