/*
 * Message bus keyed by message type. Recipients register actions per type, optionally for derived
 * types as well, and unregister all at once, by type or by action; Send can also name a target
 * type.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, Action<TMessage> action);

        void Register<TMessage>(object recipient, bool receiveDerivedMessagesToo, Action<TMessage> action);

        void Send<TMessage>(TMessage message);

        void Send<TMessage, TTarget>(TMessage message);

        void Unregister(object recipient);

        void Unregister<TMessage>(object recipient);

        void Unregister<TMessage>(object recipient, Action<TMessage> action);
    }
}
