/*
 * Notice that the system tray status changed, carrying the new SystrayStatus.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class SystrayStatusChangedArgs : DefaultArgs
    {
        public SystrayStatus Status { get; set; }
    }
}
