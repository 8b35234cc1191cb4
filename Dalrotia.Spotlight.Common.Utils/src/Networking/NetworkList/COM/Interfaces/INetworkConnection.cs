/*
 * Managed view of the connection object of the Windows Network List Manager COM API, bound by its
 * fixed interface GUID. Calls go through runtime COM interop, and the declaration order of the
 * methods and property getters fixes their vtable slots, so members must not be reordered or
 * removed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces
{
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("DCB00005-570F-4A9B-8D69-199FDBA5723B")]
    internal interface INetworkConnection
    {
        /// <summary>
        /// The returned interface pointer is wrapped as an INetwork runtime callable wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetwork GetNetwork();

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

        /// <summary>
        /// Returns a ConnectivityStates mask that can combine IPv4 and IPv6 levels.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        ConnectivityStates GetConnectivity();

        [MethodImpl(MethodImplOptions.InternalCall)]
        Guid GetConnectionId();

        [MethodImpl(MethodImplOptions.InternalCall)]
        Guid GetAdapterId();

        [MethodImpl(MethodImplOptions.InternalCall)]
        DomainType GetDomainType();
    }
}
