/*
 * Enum with three values, Blocked, Trusted and Delete, numbered 0 to 2 implicitly.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    public enum DomainStatus
    {
        Blocked,

        Trusted,

        Delete
    }
}
