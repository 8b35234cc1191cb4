/*
 * Tray icon state where Warning is an alias of Notification, both value 1.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
	public enum NotifyIconStatus
	{
		Default,
        Notification,
        Warning = Notification
	}
}
