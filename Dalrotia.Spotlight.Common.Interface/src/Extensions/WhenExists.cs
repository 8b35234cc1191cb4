/*
 * PreserveOriginalValue is an alias of KeepExisting, both 1; Append is the default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public enum WhenExists: int
    {
        Append = 0,
        KeepExisting = 1,
        Replace = 2,

        PreserveOriginalValue = KeepExisting
    }
}
