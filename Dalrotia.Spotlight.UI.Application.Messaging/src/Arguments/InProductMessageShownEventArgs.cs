/*
 * Event data for a shown in-product message: the message goes to the base class, plus a read-only
 * flag telling listeners to suppress telemetry.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    public class InProductMessageShownEventArgs : InProductMessageEventArgs
    {
        public InProductMessageShownEventArgs(InProductMessage message, bool suppressTelemetry)
            : base(message)
        {
            SuppressTelemetry = suppressTelemetry;
        }
        
        public bool SuppressTelemetry { get; }
    }
}
