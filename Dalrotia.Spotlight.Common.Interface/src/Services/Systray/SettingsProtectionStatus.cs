/*
 * Settings protection state; an unset value reads as Default, which is 0.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public enum SettingsProtectionStatus
	{
		Default,
		PasswordProtected
	}
}
