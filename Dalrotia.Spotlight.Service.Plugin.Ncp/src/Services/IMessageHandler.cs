/*
 * Declares message handlers that answer CanHandle and then Handle; the generic form hides Handle
 * with a MessageBase<T> return.
 */
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services
{
    internal interface IMessageHandler
    {
        bool CanHandle(MessageBase message);

        MessageBase Handle(MessageBase message);
    }

    internal interface IMessageHandler<T> : IMessageHandler
    {
        new MessageBase<T> Handle(MessageBase message);
    }
}
