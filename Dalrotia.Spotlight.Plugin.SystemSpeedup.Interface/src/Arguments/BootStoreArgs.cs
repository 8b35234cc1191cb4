/*
 * Defines the argument objects for boot store requests: a base class carries a BootStoreLocation,
 * and its subclasses add a filter, a whole item, an item id or key, or a commit flag for batch
 * updates. All of them are Serializable and derive from DefaultArgs, so any of them can go
 * wherever a DefaultArgs is accepted.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    /// <summary>
    /// Each value is set explicitly from 0 to 10, so every name keeps its number even if members
    /// are reordered.
    /// </summary>
    public enum BootStoreLocation
    {
        Found = 0,
        Optimized = 1,
        Original = 2,
        Current = 3,
        Active = 4,
        Passive = 5,
        OptimizerActive = 6,
        Registry = 7,
        Disk = 8,
        MsConfig = 9,
        TaskScheduler = 10
    }

    /// <summary>
    /// RestoreNewSnapshotArgs.Origin also uses this type to record where a change came from.
    /// </summary>
    public enum ChangeOrigin
    {
        SmartScan = 0,
        Optimizer = 1,
        UiModified = 2,
        BackgroundTask = 3
    }

    [Serializable]
    public class BootStoreArgs : DefaultArgs
    {
        public BootStoreLocation Location { get; set; }
    }

    [Serializable]
    public class BootStoreGetItemsArgs : BootStoreArgs
    {
        /// <summary>
        /// Null means no filter on optimization state.
        /// </summary>
        public bool? Optimized { get; set; }
        public bool SafeOnly { get; set; }
        public bool UseDatabaseReadonly { get; set; }
    }

    [Serializable]
    public class BootStoreAddUpdateArgs : BootStoreArgs
    {
        /// <summary>
        /// The whole item is carried, and its Kind, Title and SystemAttributes together produce its
        /// Key.
        /// </summary>
        public BootStoreItem Item { get; set; }
    }

    [Serializable]
    public class BootStoreGetDeleteArgs : BootStoreArgs
    {
        public long ItemId { get; set; }
        public bool IconAsContent { get; set; }
        public bool UseDatabaseReadonly { get; set; }
    }

    [Serializable]
    public class BootStoreGetItemForIdArgs : BootStoreArgs
    {
        /// <summary>
        /// Expects the SHA-256 hex value produced by BootStoreItem.Key.
        /// </summary>
        public string ItemKey { get; set; }
    }

    [Serializable]
    public class BootStoreBeginEndUpdateArgs : BootStoreArgs
    {
        /// <summary>
        /// Controls whether ending a batch of updates commits it.
        /// </summary>
        public bool CommitOnEndUpdate { get; set; }
    }
}
