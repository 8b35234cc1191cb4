/*
 * Registration state where NotRegistered aliases Anonymous at 0, so an unset value reads as
 * unregistered.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public enum UserProfileStatus
	{
		Anonymous,
		NotRegistered = Anonymous,
        Registered
    }
}
