namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Services
{
    /// <summary>
    /// Default value is For1h, so an unset Mode means a one-hour pause.
    /// </summary>
    public enum TurnOffMode
    {
        For1h,
        For4h,
        For8h,
        For24h,
        UntilRestart,
        Unlimited
    }
}
