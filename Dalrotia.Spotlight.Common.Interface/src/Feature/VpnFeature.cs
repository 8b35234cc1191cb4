namespace Dalrotia.Spotlight.Common.Interface.Feature
{
    /// <summary>
    /// Feature names of the VPN for the trade compliance status provider.
    /// </summary>
    public static class VpnFeature
    {
        public const string Connect = "Vpn.Connect";
    }
}
