/*
 * Kinds of quarantined item, numbered 0 to 3, so the default value is File.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine
{
    public enum QuaType
    {
        File = 0,
        Email,
        Url,
        System
    }
}
