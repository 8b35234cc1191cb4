/*
 * Enumerations that tag scan results by item type and by backend, all with explicit values;
 * ResultItemType starts at 1, so its default value of 0 matches no name.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    public enum ResultItemType
    {
        File = 1,
        Registry = 2,
        DbEntry = 3,
        Startup = 4,
        Database = 5,
        BootOptimizer = 6,
        StartupItems = 7,
        Boot = 8,
        Junk = 9,
        StartupApp = 10
    }
    
    public enum ResultItemBackend
    {
        /// <summary>
        /// None is 0, so a Backend that is never set reads as None.
        /// </summary>
        None = 0,
        Junk = 1,
        Registry = 2,
        Privacy = 3,
        Startup = 4,
        DuplicateFiles = 5,
        Undefined = 6,
        Task = 7,
        Service = 8,
        ServiceBoot = 9,
        StartupApps = 10,
        SizeOnly = 11,
        Maintenance = 12,
        OptimizerService = 13,
        AppUnifier = 14,
        Path = 15,
        App = 16
    }
}
