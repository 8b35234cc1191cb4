/*
 * VPN connection states, including transitional ones; an unset value reads as Unknown, which is 0.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public enum VpnStatus
	{
		Unknown,
		Connecting,
		Connected,
		Disconnecting,
		Disconnected,
		Unavailable
	}
}
