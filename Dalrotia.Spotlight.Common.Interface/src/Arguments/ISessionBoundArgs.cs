/*
 * Lets argument objects expose the int session id they are tied to.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public interface ISessionBoundArgs
    {
        int SessionId { get; }
    }
}
