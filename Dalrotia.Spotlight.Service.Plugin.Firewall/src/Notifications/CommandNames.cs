/*
 * Snake case identifiers for notification commands; as const values they are compiled into every
 * assembly that references them.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    internal static class CommandNames
    {
        public const string AllowApp = "allow_app";
        public const string BlockApp = "block_app";
        public const string BlockAppOnce = "block_app_once";
        public const string StayConnectedAndBlock = "stay_connected_and_block";
        public const string TrustNetwork = "trust_network";
    }
}
