/*
 * Off is 0 and On is 1, so the default value is Off.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum ToggleButtonState: int
    {
        Off = 0,
        On = 1
    }
}
