/*
 * Starts a repair for a session; SnapshotId is an int here, while RestoreSnapshotArgs uses a long.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer
{
    [Serializable]
    public class RepairStartRepairArgs : DefaultArgs, ISessionBoundArgs
    {
        public int SnapshotId { get; set; }
        public int SessionId { get; set; }
        public bool IsPaid { get; set; }
    }
}
