/*
 * Adapts the SDK's EppClient base class to IEpSdkClient so it can be injected. The explicit
 * interface members forward the connect and disconnect events, IsConnected and Connect to the base
 * class. The constructor hands the endpoint protection install path to the base. Other wrappers
 * cast IEpSdkClient back to EppClient, and that cast succeeds because of this subclass.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IEpSdkClient))]
    internal sealed class EpSdkClient : EppClient, IEpSdkClient
    {
        event EventHandler IEpSdkClient.OnConnected
        {
            add => base.OnConnected += value;
            remove => base.OnConnected -= value;
        }
        event EventHandler IEpSdkClient.OnDisconnect
        {
            add => base.OnDisconnect += value;
            remove => base.OnDisconnect -= value;
        }

        bool IEpSdkClient.IsConnected() => base.IsConnected();
        void IEpSdkClient.Connect(int timeout) => base.Connect(timeout);

        public EpSdkClient(IEndpointProtectionInfo endpointProtectionInfo) : 
            base(endpointProtectionInfo.InstallPath)
        {}
    }
}
