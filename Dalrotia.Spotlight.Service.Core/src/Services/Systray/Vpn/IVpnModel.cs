/*
 * Connects and disconnects the VPN; neither call returns a result.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn
{
    interface IVpnModel
    {
        void Connect();
        void Disconnect();
    }
}
