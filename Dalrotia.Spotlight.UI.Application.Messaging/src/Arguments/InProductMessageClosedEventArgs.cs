/*
 * Event data for a closed in-product message: the message goes to the base class and the
 * CloseReason is stored read-only.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    public class InProductMessageClosedEventArgs : InProductMessageEventArgs
    {
        public InProductMessageClosedEventArgs(InProductMessage message, CloseReason closeReason)
            : base(message)
        {
            CloseReason = closeReason;
        }
        
        public CloseReason CloseReason { get; }
    }
}
