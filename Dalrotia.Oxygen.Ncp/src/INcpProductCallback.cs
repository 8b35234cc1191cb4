/*
 * Sends command messages, synchronously or as a task, returning a MessageBase typed by T.
 */
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Oxygen.Ncp
{
    public interface INcpProductCallback
    {
        MessageBase<T> SendCommand<T>(MessageBase command);
        Task<MessageBase<T>> SendCommandAsync<T>(MessageBase command);
    }
}
