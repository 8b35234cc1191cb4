/*
 * Requests a scan run using the profile named by ScanProfileId.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class RunScanRequestArgs : DefaultArgs
    {
        public ScanProfileId ScanProfileId { get; set; }
    }
}
