/*
 * Extends a registry store item with the identifier of the snapshot it belongs to.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Restore
{
    public class RegistryRestoreItem : RegistryStoreItem
    {
        public int SnapshotId { get; set; }
    }
}
