/*
 * Lists the actions a scan can take on a detection. Quarantine is 0 and is therefore the default
 * value.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.Antivirus
{
    [Serializable]
    public enum AvScanActionOnDetection
    {
        Quarantine,
        Delete,
        Ignore
    }
}
