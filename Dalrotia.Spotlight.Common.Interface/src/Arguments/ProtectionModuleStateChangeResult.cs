/*
 * Outcome of a module state change; the zero default reads as unknown.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum ProtectionModuleStateChangeResult: int
    {
        unknown = 0,
        success = 1,
        cancel = 2,
        error = 3
    }
}
