/*
 * Module value choices; unknown at 0 is what an unset field holds.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum ProtectionModuleValue : int
    {
        unknown = 0,
        on = 1,
        off = 2,
        upsell = 3,
        settings = 4
    }
}
