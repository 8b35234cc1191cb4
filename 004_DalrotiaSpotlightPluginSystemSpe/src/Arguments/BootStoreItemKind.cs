namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum BootStoreItemKind
    {
        AutorunAll = 0,
        AutorunCurrent = 1,
        StartupAll = 2,
        StartupCurrent = 3,
        Service = 4,
        Scheduler = 5
    }
}
