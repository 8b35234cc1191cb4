/*
 * Available is an alias of Off, both 1; NotAvailable is 0 and On is 2.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
    public enum GameBoosterFeatureStatus
    {
        NotAvailable,
        Off,
        Available = Off,
        On
    }
}
