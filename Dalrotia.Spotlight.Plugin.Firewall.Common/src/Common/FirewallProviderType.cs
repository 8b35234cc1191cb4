/*
 * Provider kinds numbered 0 to 3; LocalInterface is an alias of EndpointProtection, so both are 1.
 */
namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    public enum FirewallProviderType
    {
        Windows,
        EndpointProtection,
        Other,
        Unknown,
        LocalInterface = EndpointProtection
    }
}
