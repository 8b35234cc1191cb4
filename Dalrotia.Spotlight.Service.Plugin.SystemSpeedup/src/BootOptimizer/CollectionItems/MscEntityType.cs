namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    /// <summary>
    /// Where a startup entry that msconfig disabled came from.
    /// </summary>
    public enum MscEntityType
    {
        Registry,
        Link,
        Service
    }
}
