/*
 * Kinds of firewall rule. UndefinedType sits apart at 100, and the default value 0 is unnamed.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public enum RuleType
    {
        AppType = 1,
        UndefinedType = 100
    }
}
