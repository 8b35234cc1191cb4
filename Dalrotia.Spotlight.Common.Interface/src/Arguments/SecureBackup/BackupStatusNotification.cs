/*
 * Serializable backup status values; Undefined is 0, so an unset value reads Undefined, and the
 * rest run 1 to 8.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public enum BackupStatusNotification: int
    {
        Undefined = 0,
        Started = 1,
        Resumed = 2,
        Progress = 3,
        Ended = 4,
        AuthorizeNeeded = 5,
        SourceMissing = 6,
        DestinationMissing = 7,
        DeviceRemovalBlocked = 8
    }
}
