namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    /// <summary>
    /// An interface for services
    /// </summary>
    public interface IServiceStartupItem : IStartupItemBase
    {
        /// <summary>
        /// Startup item backed by a service; ItemName identifies it.
        /// </summary>
        string ItemName { get; }

        bool IsShadowCopyProtected { get; }
    }
}
