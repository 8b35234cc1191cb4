// Replaces MessageRpc.Net's service proxy base: turns the members of a service interface into calls and subscriptions on an IMessenger.
using System;
using System.Linq;
using System.Reflection;

namespace MessageRpc.Net
{
    public abstract class Proxy<TService>
    {
        /// <summary>Answer wait for members without a ResponseTimeout attribute.</summary>
        public const int DefaultTimeoutMilliseconds = 30000;

        private static readonly string Service = typeof(TService).Name;
        private readonly IMessenger _messenger;

        protected Proxy(IMessenger messenger)
        {
            _messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
        }

        protected T Call<T>(string member, params object[] args)
        {
            return (T)Send(member, typeof(T), args);
        }

        protected void Call(string member, params object[] args)
        {
            Send(member, null, args);
        }

        protected T Get<T>(string property)
        {
            return Call<T>("get_" + property);
        }

        protected void Set(string property, object value)
        {
            Send("set_" + property, null, new[] { value });
        }

        protected void Subscribe(string eventName, Delegate handler)
        {
            _messenger.Subscribe(Service, eventName, this, handler);
        }

        protected void Unsubscribe(string eventName, Delegate handler)
        {
            _messenger.Unsubscribe(Service, eventName, handler);
        }

        private object Send(string member, Type resultType, object[] args)
        {
            var method = typeof(TService).GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length == args.Length);
            var timeout = method?.GetCustomAttribute<ResponseTimeoutAttribute>()?.Milliseconds ?? DefaultTimeoutMilliseconds;
            return _messenger.Invoke(Service, member, args, resultType, timeout);
        }
    }
}
