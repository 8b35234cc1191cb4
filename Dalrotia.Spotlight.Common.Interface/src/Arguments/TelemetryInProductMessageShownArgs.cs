/*
 * Telemetry arguments carrying the in-product message that was shown, as an InProductMessage
 * object.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class TelemetryInProductMessageShownArgs : DefaultArgs
    {
        public InProductMessage Message { get; set; }
    }
}
