/*
 * Application states with explicit values; no member has the value 2 or 3.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public enum ApplicationState
    {
        Normal = 0,
        Hidden = 1,
        RestartRequired = 4
    }
}
