using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces
{
    /// <summary>
    /// The Network List Manager itself (netlistmgr.h). Member order fixes the vtable slots.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    internal interface INetworkListManager
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworks GetNetworks([In] NetworkConnectivityLevels Flags);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetwork GetNetwork([In] Guid gdNetworkId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumerable GetNetworkConnections();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetworkConnection GetNetworkConnection([In] Guid gdNetworkConnectionId);

        bool IsConnectedToInternet
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        bool IsConnected
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        ConnectivityStates GetConnectivity();
    }
}
