/*
 * Two firewall states, each also reachable under alias names that share the same value.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    /// <summary>
    /// Reported through IFirewall.StatusChanged.
    /// </summary>
    public enum FirewallStatus
    {
        Inactive,
        Active,
        /// <summary>
        /// Aliases equal Inactive, so code cannot tell Disabled or Off apart from it.
        /// </summary>
        Disabled = Inactive,
        Off = Inactive,
        Enabled = Active,
        On = Active
    }
}
