/*
 * Quarantine action taken: delete is 0 and the default, restore is 1.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum QuarantineUsedType : int
    {
        delete = 0,
        restore = 1
    }
}
