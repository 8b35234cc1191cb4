namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner
{
    /// <summary>
    /// Values start at 1, so 0 names no predefined scan.
    /// </summary>
    public enum PredefinedScans
    {
        ActiveProcess = 1,
        QuickSystem = 2,
        Registry = 3,
        WindowsTask = 4,
        FullSystem = 5,
        LocalDrives = 6,
        // The service's names for the engine's quick and full system scans; Smart has no engine
        // scan of its own.
        Quick = QuickSystem,
        Complete = FullSystem,
        Smart = 8
    }
}
