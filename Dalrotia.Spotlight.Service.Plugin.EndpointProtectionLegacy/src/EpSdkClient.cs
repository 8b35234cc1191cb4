/*
 * Adapts the SDK's EppClient to IEpSdkClient, with each interface member implemented explicitly
 * and forwarding to the base event or method, so callers holding the interface and code casting
 * back to EppClient share one connection object.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class EpSdkClient : EppClient, IEpSdkClient, IDisposable
    {
        /// <summary>
        /// The base is built from the install path reported by endpointProtectionInfo.
        /// </summary>
        public EpSdkClient(IEndpointProtectionInfo endpointProtectionInfo) : base(endpointProtectionInfo.InstallPath)
        {
        }

        event EventHandler IEpSdkClient.OnConnected
        {
            add { base.OnConnected += value; }
            remove { base.OnConnected -= value; }
        }

        event EventHandler IEpSdkClient.OnUnexpectedDisconnect
        {
            add { base.OnUnexpectedDisconnect += value; }
            remove { base.OnUnexpectedDisconnect -= value; }
        }

        bool IEpSdkClient.IsConnected()
        {
            return base.IsConnected();
        }

        void IEpSdkClient.Connect(int timeout)
        {
            base.Connect(timeout);
        }
    }
}
