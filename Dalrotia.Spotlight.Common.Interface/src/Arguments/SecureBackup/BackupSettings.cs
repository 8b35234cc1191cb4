/*
 * Three independent switches for a backup profile: sync mode, compression and encryption, each
 * false unless set.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class BackupSettings
    {
        public bool IsSyncMode { get; set; }
        public bool IsCompressed { get; set; }
        public bool IsEncrypted { get; set; }
    }
}
