/*
 * A single constant string value, exposed through a static read-only field.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    internal static class VpnTriggerSource
    {
        public static readonly string Value = "VpnNotifier";
    }
}
