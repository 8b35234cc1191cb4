/*
 * Callback contract for machine-wide connectivity changes, one ConnectivityStates mask per event;
 * being IUnknown-based, its single method takes the slot after IUnknown's three.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCB00001-570F-4A9B-8D69-199FDBA5723B")]
    public interface INetworkListManagerEventsCallbacks
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ConnectivityChanged(ConnectivityStates newConnectivity);
    }
}
