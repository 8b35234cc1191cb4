/*
 * Where a firewall rule comes from, user or firewall; the default value 0 names neither.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public enum RuleSource
    {
        User = 1,
        Firewall = 2
    }
}
