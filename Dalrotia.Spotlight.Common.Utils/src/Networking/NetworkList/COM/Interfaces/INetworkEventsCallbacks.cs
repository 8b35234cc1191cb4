/*
 * Callback contract for per-network events of the Network List Manager; each call carries the
 * network's GUID, and member order must match the native vtable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation), Guid("DCB00004-570F-4A9B-8D69-199FDBA5723B")]
    internal interface INetworkEventsCallbacks
    {
        void NetworkAdded(Guid networkId);

        void NetworkDeleted(Guid networkId);

        void NetworkConnectivityChanged(Guid networkId, ConnectivityStates newConnectivity);

        /// <summary>
        /// flags may combine several changes, for example Name | Icon = 0x0C.
        /// </summary>
        void NetworkPropertyChanged(Guid networkId, NlmNetworkPropertyChange flags);
    }
}
