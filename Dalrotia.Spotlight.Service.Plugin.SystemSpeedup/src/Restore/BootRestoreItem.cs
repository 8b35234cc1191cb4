/*
 * Extends a boot store item with the identifier of the snapshot it belongs to.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Restore
{
    public class BootRestoreItem : BootStoreItem
    {
        public int SnapshotId { get; set; }
    }
}
