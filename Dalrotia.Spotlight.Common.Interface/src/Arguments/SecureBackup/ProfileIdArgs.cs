/*
 * Event arguments that identify a backup profile by its ProfileId string only.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class ProfileIdArgs : DefaultArgs
    {
        public string ProfileId { get; set; }
    }
}
