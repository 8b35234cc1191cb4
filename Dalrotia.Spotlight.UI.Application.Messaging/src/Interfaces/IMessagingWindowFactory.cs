/*
 * Creates an optional message view for an in-product message; None means no view was produced.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IMessagingWindowFactory
    {
        Maybe<IMessageView> Create(InProductMessage message);
    }
}
