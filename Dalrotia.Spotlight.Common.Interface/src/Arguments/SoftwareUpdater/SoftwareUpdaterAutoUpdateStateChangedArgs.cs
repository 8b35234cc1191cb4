/*
 * Event arguments announcing the new automatic update state of the software updater.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater
{
    [Serializable]
    public class SoftwareUpdaterAutoUpdateStateChangedArgs : DefaultArgs
    {
        public AutoUpdateState State { get; set; }
    }
}
