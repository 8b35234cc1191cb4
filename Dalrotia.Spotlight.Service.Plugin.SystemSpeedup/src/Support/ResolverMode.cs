namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    /// <summary>
    /// How much a resolver may fix: all (Full, Pro), within the free limit (Free), or nothing
    /// because the daily allowance is used (ProNone, FreeNone).
    /// </summary>
    public enum ResolverMode
    {
        Full,
        Pro,
        Free,
        ProNone,
        FreeNone
    }
}
