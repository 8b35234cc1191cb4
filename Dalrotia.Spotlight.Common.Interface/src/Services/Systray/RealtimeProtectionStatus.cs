/*
 * Protection state where NotRunning and Disabled share value 2, so they can't be told apart.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public enum RealtimeProtectionStatus
	{
		Unknown,
		Enabled,
		Disabled,
		NotRunning = Disabled
	}
}
