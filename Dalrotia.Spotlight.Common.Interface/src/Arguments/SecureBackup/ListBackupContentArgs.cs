/*
 * Arguments for listing backup contents: destination type and path, the owning profile, the
 * SubPath to list under, and account authorization data.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class ListBackupContentArgs : DefaultArgs
    {
        public BackupDestinationType DestinationType { get; set; }
        public string Path { get; set; }
        public string ProfileId { get; set; }
        public string SubPath { get; set; }
        public AuthorizationResult AuthorizationResult { get; set; }
    }
}
