using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    /// <summary>
    /// Delivers messages to the recipients registered for their type, through the recipient's
    /// WeakAction; a registration whose WeakAction is no longer alive is dropped on the next send.
    /// </summary>
    public class Messenger : IMessenger
    {
        private readonly object _gate = new object();
        private readonly List<Registration> _registrations = new List<Registration>();

        public static IMessenger Default { get; } = new Messenger();

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            Register(recipient, false, action);
        }

        public void Register<TMessage>(object recipient, bool receiveDerivedMessagesToo, Action<TMessage> action)
        {
            lock (_gate)
            {
                _registrations.Add(new Registration(typeof(TMessage), receiveDerivedMessagesToo, action, new WeakAction<TMessage>(recipient, action)));
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            Deliver(message, typeof(TMessage), null);
        }

        public void Send<TMessage, TTarget>(TMessage message)
        {
            Deliver(message, typeof(TMessage), typeof(TTarget));
        }

        public void Unregister(object recipient)
        {
            Remove(registration => ReferenceEquals(registration.Action.Target, recipient));
        }

        public void Unregister<TMessage>(object recipient)
        {
            Remove(registration => registration.MessageType == typeof(TMessage) && ReferenceEquals(registration.Action.Target, recipient));
        }

        public void Unregister<TMessage>(object recipient, Action<TMessage> action)
        {
            Remove(registration => registration.MessageType == typeof(TMessage)
                                   && ReferenceEquals(registration.Action.Target, recipient)
                                   && Equals(registration.Handler, action));
        }

        private void Deliver(object message, Type messageType, Type targetType)
        {
            List<Registration> receivers;
            lock (_gate)
            {
                _registrations.RemoveAll(registration => !registration.Action.IsAlive);
                receivers = _registrations
                    .Where(registration => registration.MessageType == messageType
                                           || registration.ReceiveDerivedMessages && registration.MessageType.IsAssignableFrom(messageType))
                    .Where(registration => targetType == null || targetType.IsInstanceOfType(registration.Action.Target))
                    .ToList();
            }

            // Handlers run outside the lock, so they may register or send themselves.
            foreach (var receiver in receivers)
            {
                ((IExecuteWithObject)receiver.Action).ExecuteWithObject(message);
            }
        }

        private void Remove(Predicate<Registration> match)
        {
            lock (_gate)
            {
                _registrations.RemoveAll(match);
            }
        }

        private sealed class Registration
        {
            public Registration(Type messageType, bool receiveDerivedMessages, Delegate handler, WeakAction action)
            {
                MessageType = messageType;
                ReceiveDerivedMessages = receiveDerivedMessages;
                Handler = handler;
                Action = action;
            }

            public Type MessageType { get; }

            public bool ReceiveDerivedMessages { get; }

            public Delegate Handler { get; }

            public WeakAction Action { get; }
        }
    }
}
