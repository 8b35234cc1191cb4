/*
 * Event arguments carrying the new Status value from the software updater data contracts.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater.OpswatSdk
{
    [Serializable]
    public class StatusChangedArgs : DefaultArgs
    {
        public Status Status { get; set; }
    }
}
