namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    /// <summary>
    /// Reported through IFirewall.StatusChanged.
    /// </summary>
    public enum FirewallStatus
    {
        Inactive,
        Active
    }
}
