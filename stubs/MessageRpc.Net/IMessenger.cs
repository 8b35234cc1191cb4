// Replaces MessageRpc.Net's IMessenger: what a service proxy sends its calls and event subscriptions through.
using System;

namespace MessageRpc.Net
{
    public interface IMessenger
    {
        /// <summary>Calls a member of a service and returns its answer converted to resultType (null for void).</summary>
        object Invoke(string service, string member, object[] args, Type resultType, int timeoutMilliseconds);

        /// <summary>Calls handler(sender, argument) whenever the service raises the event.</summary>
        void Subscribe(string service, string eventName, object sender, Delegate handler);

        void Unsubscribe(string service, string eventName, Delegate handler);
    }
}
