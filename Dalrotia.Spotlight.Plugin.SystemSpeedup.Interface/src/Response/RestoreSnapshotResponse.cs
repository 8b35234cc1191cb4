/*
 * Reports the int id of a restore snapshot.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class RestoreSnapshotResponse : DefaultResponse
    {
        public int SnapshotId { get; set; }
    }
}
