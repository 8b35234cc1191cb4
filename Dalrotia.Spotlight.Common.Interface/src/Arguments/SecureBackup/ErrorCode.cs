/*
 * Serializable backup error code; None is 0 and UploadError is 1.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public enum ErrorCode: int
    {
        None = 0,
        UploadError = 1
    }
}
