/*
 * Defines restore snapshot requests: creating a session-bound snapshot for a restore type and
 * change origin, listing snapshots by type, and adding a boot item to a snapshot chosen by id.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum RestoreType
    {
        BootItem = 0,
        RegistryEntry = 1,
        StartupItem = 2,
        TuneUp = 3
    }

    [Serializable]
    public class RestoreNewSnapshotArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SessionId { get; set; }
        public RestoreType RestoreType { get; set; }
        public ChangeOrigin Origin { get; set; }
    }

    [Serializable]
    public class RestoreGetSnapshotsArgs : DefaultArgs
    {
        public RestoreType RestoreType { get; set; }
    }

    /// <summary>
    /// Abstract: each restore type adds its own item payload.
    /// </summary>
    [Serializable]
    public abstract class RestoreAddArgs : DefaultArgs
    {
        public int SnapshotId { get; set; }
    }

    [Serializable]
    public class BootRestoreAddArgs : RestoreAddArgs
    {
        /// <summary>
        /// Adds only a boot item, and the inherited SnapshotId picks the snapshot it joins.
        /// </summary>
        public BootStoreItem Item { get; set; }
    }
}
