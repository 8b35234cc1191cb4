/*
 * Actions real-time protection can take on a detection, running from None at 0 to Exclude at 9.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
    public enum ActionOnDetection
    {
        None = 0,
        Ignore = 1,
        IgnoreAndExclude = 2,
        Mitigate = 3,
        Repair = 4,
        Quarantine = 5,
        Allow = 6,
        Block = 7,
        Ask = 8,
        Exclude = 9
    }
}
