// Replaces Dalrotia.Win.Messaging's IService: a service that answers requests and sends the notifications subscribed to.
using System;

namespace Dalrotia.Win.Messaging
{
    public interface IService : IDisposable
    {
        void Request(Message message, Action<Message> onResponse, Action<Message> onError);

        void Subscribe(string messageCommand, Action<Message> onMessage);

        void Unsubscribe(string messageCommand, Action<Message> onMessage);
    }
}
