/*
 * Event arguments reporting a backup status notification for the profile named by ProfileId, with
 * a ProfileStatus progress snapshot.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class BackupStatusNotificationArgs : DefaultArgs
    {
        public BackupStatusNotification StatusNotification { get; set; }
        public string ProfileId { get; set; }
        public ProfileStatus ProfileStatus { get; set; }
    }
}
