/*
 * Answers commands from the NCP library by passing each one to a registered message handler and
 * caching which handler took each message id. Unsupported commands get a reply with Result set to
 * false instead of an exception.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services 
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using global::Dalrotia.Functional;
    using global::Dalrotia.Spotlight.Common.Utils.Logging;
    using global::Dalrotia.Oxygen.Ncp;
    using global::Dalrotia.Oxygen.Ncp.Commands;
    using global::DryIocAttributes;
    using global::Serilog;

    [ExportEx(typeof(INcpProductCallback))]
    internal sealed class NcpServiceCallback : INcpProductCallback
    {
        private readonly IReadOnlyList<IMessageHandler> _allHandlers;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpServiceCallback>();
        private readonly Dictionary<Guid, IMessageHandler> _handlers = new Dictionary<Guid, IMessageHandler>();
        private readonly object _lockObj = new object();

        public NcpServiceCallback(IEnumerable<IMessageHandler> handlers)
        {
            // Copied once; list order decides which handler wins when more than one CanHandle a
            // message.
            this._allHandlers = handlers.ToList();
        }

        public MessageBase<T> SendCommand<T>(MessageBase command)
        {
            return GetHandler(command).Match(
                handler =>
                {
                    this._logger.Debug("Processing Message {MessageName}", command.Name);
                    // Cast through object because Handle returns the non-generic type; a handler
                    // whose reply is not a MessageBase<T> makes this throw InvalidCastException.
                    return (MessageBase<T>)(object)handler.Handle(command);
                }, 
                () => 
                {
                    this._logger.Warning("Message {MessageName} is not supported", command.Name);
                    return new MessageBase<T>() 
                    {
                        Result = false
                    };
                });
        }

        public Task<MessageBase<T>> SendCommandAsync<T>(MessageBase command)
        {
            // Runs the synchronous path on the thread pool, so GetHandler can be entered by
            // several threads at once.
            return Task.Run(() => this.SendCommand<T>(command));
        }

        private Maybe<IMessageHandler> GetHandler(MessageBase message) 
        {
            // The lock guards the cache dictionary against those concurrent calls.
            lock(this._lockObj)
            {
                // Cached by message Id, so a later message with the same Id goes to the same
                // handler without CanHandle being asked again.
                if(this._handlers.TryGetValue(message.Id, out var handler))
                {
                    return Maybe.Some(handler);
                }

                handler = this._allHandlers.FirstOrDefault(x => x.CanHandle(message));
                if (handler == null) 
                {
                    // Misses are not cached, so an unsupported id is checked against every handler
                    // again each time.
                    return Maybe.None;
                }

                this._handlers[message.Id] = handler;
                return Maybe.Some(handler);
            }
        }
    }
}
