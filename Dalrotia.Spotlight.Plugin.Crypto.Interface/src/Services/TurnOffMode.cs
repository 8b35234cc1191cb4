/*
 * Durations or conditions for turning off; Hour is 0 and therefore the default.
 */
namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Services
{
    public enum TurnOffMode
    {
        Hour,
        FourHours,
        EightHours,
        For24h,
        UntilRestart,
        Forever,
        TomorrowMorning,
        InProgressBlock
    }
}
