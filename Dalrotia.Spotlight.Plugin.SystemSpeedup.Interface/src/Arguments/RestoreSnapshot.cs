/*
 * Describes one restore snapshot: its int Id, restore type, creation time, whether it can be
 * recovered, the user and the change origin. The int Id widens implicitly to the long
 * RestoreSnapshotArgs.SnapshotId.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class RestoreSnapshot : DefaultArgs
    {
        public int Id { get; set; }
        public RestoreType RestoreType { get; set; }
        public DateTime CreationTime { get; set; }
        public bool Recoverable { get; set; }
        public string UserName { get; set; }
        public ChangeOrigin Origin { get; set; }
    }
}
