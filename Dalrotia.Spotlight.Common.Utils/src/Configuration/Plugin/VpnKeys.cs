/*
 * Two VPN setting keys, each equal to its identifier via nameof.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration.Plugin
{
    public static class VpnKeys
    {
        public const string LastConnect = nameof(LastConnect);

        public const string LastTileOpen = nameof(LastTileOpen);
    }
}
