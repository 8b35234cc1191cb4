namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database
{
    /// <summary>
    /// One database file per value, named after it.
    /// </summary>
    public enum DatabaseType
    {
        Junk,
        Registry,
        Privacy,
        Startup,
        DuplicateFiles
    }
}
