/*
 * Declares a connection with connect and disconnect events, a status query, and a Connect call
 * that takes a timeout.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    internal interface IEpSdkClient
    {
        event EventHandler OnConnected;
        event EventHandler OnDisconnect;
        bool IsConnected();
        void Connect(int timeout);
    }
}
