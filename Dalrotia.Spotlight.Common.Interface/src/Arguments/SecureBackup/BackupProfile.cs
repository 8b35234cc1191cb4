/*
 * Serializable definition of one backup job: which source paths go to which destination, for which
 * user SID, on which schedule type and with which settings. DestinationPath is read with
 * DestinationType, and AuthorizationResult holds the account data.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class BackupProfile
    {
        public string ProfileId { get; set; }
        public string Name { get; set; }
        public string UserSid { get; set; }
        public string[] SourcePaths { get; set; }
        public BackupDestinationType DestinationType { get; set; }
        public string DestinationPath { get; set; }
        public AuthorizationResult AuthorizationResult { get; set; }
        public ScheduleType ScheduleType { get; set; }
        public BackupSettings Settings { get; set; }
    }
}
