namespace Dalrotia.Spotlight.Common.Utils.Vpn
{
    /// <summary>
    /// How the VPN is offered: inside the product or as the separate VPN app.
    /// </summary>
    public interface IVpnSettings
    {
        bool IsIntegrated { get; }
    }
}
