/*
 * Implicit values, Undefined 0 as the default, LicenseUpdated 3.
 */
namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    public enum CloseReason
    {
        Undefined,
        UserClosing,
        UserClosingSecondary,
        LicenseUpdated
    }
}
