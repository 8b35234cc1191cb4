namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    /// <summary>
    /// An interface for registry-type items
    /// </summary>
    public interface IRegistryStartupItem : IStartupItemBase
    {
        /// <summary>
        /// Registry location of the entry; IsWow64 marks the 32-bit registry view.
        /// </summary>
        string Key { get; }
        string Value { get; }
        string UserName { get; }
        bool IsWow64 { get; }
    }
}
