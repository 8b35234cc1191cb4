/*
 * Event arguments carrying a UserActivityInfo snapshot from the systray services.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class UserActivityInfoArgs : DefaultArgs
    {
        public UserActivityInfo Info { get; set; }
    }
}
