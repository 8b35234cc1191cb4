/*
 * Numbered implicitly 0 to 3 from Unknown, so the default value is Unknown.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    public enum BootTimeReason
    {
        Unknown,
        RegularOptimization,
        Normal,
        Optimized
    }
}
