/*
 * Lists exclusion categories, numbered explicitly 0 to 7, with Boot and BootOptimizer as separate
 * values.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend
{
    public enum ExclusionType
    {
        File = 0,
        Registry = 1,
        Cookie = 2,
        Boot = 3,
        Process = 4,
        Service = 5,
        Standard = 6,
        BootOptimizer = 7
    }
}
