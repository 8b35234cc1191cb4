/*
 * Rule-creation modes passed to telemetry; InApp and Integrated are implicitly 3 and 4.
 */
namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    public enum Mode
    {
        Undefined = 0,
        Manual = 1,
        Notification = 2,
        InApp,
        Integrated
    }
}
