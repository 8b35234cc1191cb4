/*
 * Declares a snapshot-based restore contract: NewSnapshot returns a RestoreSnapshotResponse and
 * GetSnapshots a snapshot list response, while Restore and AddItem return only a DefaultResponse.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services
{
    public interface IRestoreService
    {
        DefaultResponse Restore(RestoreSnapshotArgs args);

        RestoreGetSnapshotsResponse GetSnapshots(RestoreGetSnapshotsArgs args);

        DefaultResponse AddItem(BootRestoreAddArgs args);

        RestoreSnapshotResponse NewSnapshot(RestoreNewSnapshotArgs args);
    }
}
