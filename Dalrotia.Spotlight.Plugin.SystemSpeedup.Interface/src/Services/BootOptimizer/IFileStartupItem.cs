namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    /// <summary>
    /// An interface for file-based startup items
    /// </summary>
    public interface IFileStartupItem : IStartupItemBase
    {
        /// <summary>
        /// Gets the item file name
        /// </summary>
        string ItemFileName { get; }

        /// <summary>
        /// The target file name of the item
        /// </summary>
        string TargetFileName { get; }

        /// <summary>
        /// Extra arguments of the target
        /// </summary>
        string CmdArgs { get; }

        /// <summary>
        /// Get the user name linked to the item
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// name of the backup file
        /// </summary>
        string BackupFile { get; set; }
    }
}
