using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    /// <summary>
    /// An interface for basic startup item. The specialized items should implement it
    /// </summary>
    public interface IStartupItemBase
    {
        /// <summary>
        /// Gets the display title
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets publisher's name
        /// </summary>
        string Publisher { get; }

        /// <summary>
        /// gets the icon file name where to extract from. Can be null
        /// </summary>
        string IconFileName { get; }    

        /// <summary>
        /// Checks if item data is valid or not
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// A MS recognized set or OEM set of startup items
        /// </summary>
        bool IsSystem { get; set; }

        /// <summary>
        /// Get current state
        /// </summary>
        BootStoreItemState CurrentState { get; set; }

        /// <summary>
        /// Get optimized state
        /// </summary>
        BootStoreItemState OptimizedState { get; set; }

        /// <summary>
        /// Get recommended state.
        /// </summary>
        BootStoreItemState RecommendedState { get; }
   }
}
