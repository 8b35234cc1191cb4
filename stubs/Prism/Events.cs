// Replaces Prism.Core's event aggregator (Prism.Events): IEventAggregator, EventAggregator, PubSubEvent<T>, ThreadOption, SubscriptionToken.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The subscriber is called on the publisher's thread, before Publish returns.</summary>
        PublisherThread,
        /// <summary>The subscriber is posted to the event's SynchronizationContext (the UI thread).</summary>
        UIThread,
        /// <summary>The subscriber is called on a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>
    /// Identifies one subscription; disposing it unsubscribes.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One event instance per event type; each gets the synchronization context of the thread
    /// that created the aggregator.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _synchronizationContext };
                    _events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// Called on the publisher's thread; the event keeps only a weak reference to the subscriber.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action) =>
            Subscribe(action, ThreadOption.PublisherThread, false);

        /// <summary>
        /// With keepSubscriberReferenceAlive false the subscriber can be collected while subscribed;
        /// its subscription then ends on the next publish.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption,
            bool keepSubscriberReferenceAlive)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            if (threadOption == ThreadOption.UIThread && SynchronizationContext == null)
                throw new InvalidOperationException("UIThread delivery needs the event's SynchronizationContext; create the event aggregator on the UI thread");

            var subscription = new Subscription(action, keepSubscriberReferenceAlive, threadOption, SynchronizationContext, Unsubscribe);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        public virtual void Publish(TPayload payload)
        {
            List<Subscription> current;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                current = _subscriptions.ToList();
            }

            foreach (var subscription in current)
                subscription.Deliver(payload);
        }

        private sealed class Subscription
        {
            private readonly Action<TPayload> _strongAction;
            private readonly WeakReference _weakTarget;
            private readonly MethodInfo _method;
            private readonly ThreadOption _threadOption;
            private readonly SynchronizationContext _context;

            public Subscription(Action<TPayload> action, bool keepAlive, ThreadOption threadOption,
                SynchronizationContext context, Action<SubscriptionToken> unsubscribe)
            {
                Token = new SubscriptionToken(unsubscribe);
                // A static method has no target to lose, so it is held as it is.
                if (keepAlive || action.Target == null)
                {
                    _strongAction = action;
                }
                else
                {
                    _weakTarget = new WeakReference(action.Target);
                    _method = action.Method;
                }

                _threadOption = threadOption;
                _context = context;
            }

            public SubscriptionToken Token { get; }

            public bool IsAlive => _strongAction != null || _weakTarget.IsAlive;

            public void Deliver(TPayload payload)
            {
                var action = _strongAction;
                if (action == null)
                {
                    var target = _weakTarget.Target;
                    if (target == null)
                        return;
                    action = (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, _method);
                }

                switch (_threadOption)
                {
                    case ThreadOption.UIThread:
                        _context.Post(_ => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }
}
