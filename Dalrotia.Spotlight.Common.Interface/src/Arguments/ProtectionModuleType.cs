/*
 * Protection module kinds numbered 0 to 5, with unknown as the zero default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum ProtectionModuleType: int
    {
        unknown = 0,
        system_protection = 1,
        web_protection = 2,
        mail_protection = 3,
        ransomware_protection = 4,
        upsell = 5
    }
}
