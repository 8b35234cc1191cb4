/*
 * A job start is user (0, the default) or scheduled (1).
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum JobStartMode : int
    {
        user = 0,
        scheduled = 1
    }
}
