/*
 * Serializable destinations with sparse values 3 and 10; zero matches no member.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public enum BackupDestinationType: int
    {
        Local = 3,
        Cloud = 10
    }
}
