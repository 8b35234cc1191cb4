/*
 * Contract for talking to the VPN service: JSON requests by method name with an optional
 * parameter, per-command message subscriptions, and a Reconnected event.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Dalrotia.Win.Messaging;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    public interface IVpnService
    {
        Task<JToken> Request(string method);

        Task<JToken> Request(string method, JToken param);

        void Subscribe(string messageCommand, Action<Message> onMessage);

        void Unsubscribe(string messageCommand, Action<Message> onMessage);

        event EventHandler<EventArgs> Reconnected;
    }
}
