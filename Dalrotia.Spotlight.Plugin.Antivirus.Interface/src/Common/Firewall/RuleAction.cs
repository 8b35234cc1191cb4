/*
 * Actions a firewall rule can carry. Allow has the same value as Permit, which is 1.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public enum RuleAction
    {
        Permit = 1,
        Block = 2,
        PermitOnce = 3,
        PermiteOnce = 3, // alias of PermitOnce
        BlockOnce = 4,
        Allow = Permit,
        Ask = 6
    }
}
