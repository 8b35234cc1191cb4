/*
 * Event arguments wrapping a complete BackupProfile to be created.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class CreateBackupProfileArgs : DefaultArgs
    {
        public BackupProfile Profile { get; set; }
    }
}
