using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    /// <summary>
    /// Common interface for BootStore services
    /// </summary>
    public interface IBootStoreServiceBase
    {
        /// <summary>
        /// Request a list of recognized startup items
        /// </summary>
        BootStoreGetItemsResponse GetItems(BootStoreGetItemsArgs args);

        /// <summary>
        /// Get detailed information about a startup item
        /// </summary>
        BootStoreItemResponse GetItem(BootStoreGetDeleteArgs args);

        /// <summary>
        /// Remove a startup item from the persistent storage.
        /// </summary>
        DefaultResponse DeleteItem(BootStoreGetDeleteArgs args);

        /// <summary>
        /// Begin a database update.
        /// </summary>
        DefaultResponse BeginUpdate(BootStoreBeginEndUpdateArgs args);

        /// <summary>
        /// Notify the store the DB has finished updating.
        /// </summary>
        DefaultResponse EndUpdate(BootStoreBeginEndUpdateArgs args);
    }

    /// <summary>
    /// Interface for BootStore host side
    /// </summary>
    public interface IBootStoreServiceHost : IBootStoreServiceBase
    {
        /// <summary>
        /// Add an item to the store
        /// </summary>
        DefaultResponse AddItem(BootStoreAddUpdateArgs args);

        /// <summary>
        /// Update an existing item in the store
        /// </summary>
        DefaultResponse UpdateItem(BootStoreAddUpdateArgs args);

        /// <summary>
        /// Completely clean a store.
        /// </summary>
        DefaultResponse ClearItems(BootStoreArgs args);

        /// <summary>
        /// Find the store ID for a given key
        /// </summary>
        BootStoreGetItemIdForKeyResponse GetItemIdForKey(BootStoreGetItemForIdArgs args);
    }
}
