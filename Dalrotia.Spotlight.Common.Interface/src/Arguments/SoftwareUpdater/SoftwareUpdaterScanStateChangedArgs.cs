/*
 * Event arguments carrying the scan state the software updater has just moved to.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterScanStateChangedArgs : DefaultArgs
    {
        public ScanState NewState { get; set; }
    }
}
