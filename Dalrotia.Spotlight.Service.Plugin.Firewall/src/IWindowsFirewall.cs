namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    /// <summary>
    /// The Windows firewall as one firewall provider.
    /// </summary>
    internal interface IWindowsFirewall : IFirewall
    {
    }
}
