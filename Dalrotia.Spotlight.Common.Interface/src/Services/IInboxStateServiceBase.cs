/*
 * A one-way notice, with no reply, that the inbox was closed.
 */
namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IInboxStateServiceBase
    {
        void NotifyClosed();
    }
}
