/*
 * Names the snapshot to restore by its long id; UninstallMode stays false unless the caller sets
 * it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    [Serializable]
    public class RestoreSnapshotArgs : DefaultArgs
    {
        public long SnapshotId { get; set; }
        public bool UninstallMode { get; set; }
    }
}
