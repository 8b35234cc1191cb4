/*
 * Reports connection state through IsConnected and a Connected event.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    interface IReconnectingClient
    {
        event EventHandler Connected;
        bool IsConnected { get; }
    }
}
