/*
 * Values after On are numbered implicitly, so Disabled is 3 and OffRegistered is 6.
 */
namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Services
{
    public enum CryptoMiningState
    {
        Off = 0,
        Paused = 1,
        On = 2,
        Disabled,
        Starting,
        Mining,
        OffRegistered
    }
}
