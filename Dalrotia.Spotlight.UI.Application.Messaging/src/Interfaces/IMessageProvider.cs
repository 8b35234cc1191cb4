/*
 * Supplies the available messages as an optional MessageCollection.
 */
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IMessageProvider
    {
        Maybe<MessageCollection> GetMessages();
    }
}
