/*
 * Base class for client-side proxies that forward calls to a host service through an
 * IClientCommunicationService. Derived classes supply HostServiceType. Each SendCommand overload
 * takes the calling method's name through CallerMemberName, so a proxy method named Start sends
 * the remote method name "Start". A call either runs synchronously and returns the typed response,
 * or is queued by BeginSendCommand and run later on a thread-pool thread. The queue is drained
 * under one lock, so queued calls run one at a time in the order they were enqueued.
 */
using System;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.Client
{
    using Dalrotia.Spotlight.Common.Utils.Logging;

    using System.Collections.Concurrent;

    public abstract class ClientBaseService
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<ClientBaseService>(Component.Communication);
        private readonly ITaskRunner _taskRunner;

        private readonly object _processQueueLock = new object();

        /// <summary>
        /// Holds the calls queued by BeginSendCommand. Any thread may enqueue, but only the holder
        /// of _processQueueLock dequeues.
        /// </summary>
        private readonly ConcurrentQueue<Action> _queuedCalls
            = new ConcurrentQueue<Action>();

        protected abstract Type HostServiceType { get; }
        protected ClientBaseService(IClientCommunicationService communicationService) : this(communicationService, new TaskRunner()) { }
        protected ClientBaseService(IClientCommunicationService communicationService, ITaskRunner taskRunner)
        {
            _taskRunner = taskRunner;
            ClientCommunicationService = communicationService;
        }

        public IClientCommunicationService ClientCommunicationService { get; }

        protected virtual string HostServiceRegistrationName => string.Empty;

        public DefaultResponse Disconnect()
        {
            return ClientCommunicationService.Disconnect();
        }

        protected T SendCommand<T>([CallerMemberName] string methodName = null) where T : DefaultResponse, new()
        {
            return SendCommand<T>(new DefaultArgs(), methodName);
        }

        protected T SendCommand<T>(DefaultArgs arguments, [CallerMemberName] string methodName = null) where T : DefaultResponse, new()
        {
            return ClientCommunicationService.SendCommand<T>(HostServiceType, HostServiceRegistrationName, methodName, arguments);
        }

        /// <summary>
        /// Writes the full name of TGeneric into arguments.Type before sending, so the passed
        /// arguments object itself is changed. For example, TGeneric = System.String gives Type
        /// "System.String".
        /// </summary>
        protected T SendCommand<T, TGeneric>(DefaultArgs arguments, [CallerMemberName] string methodName = null) where T : DefaultResponse, new()
        {
            arguments.Type = typeof(TGeneric).FullName;
            return SendCommand<T>(arguments, methodName);
        }

        protected void BeginSendCommand<T>([CallerMemberName] string methodName = null) where T : DefaultResponse, new()
        {
            BeginSendCommand<T>(new DefaultArgs(), methodName, null);
        }

        protected void BeginSendCommand<T>(DefaultArgs arguments, [CallerMemberName] string methodName = null) where T : DefaultResponse, new()
        {
            BeginSendCommand<T>(arguments, methodName, null);
        }

        /// <summary>
        /// Wraps the send in a local function and queues it. Without a handler the response is
        /// dropped; with one, the handler receives it on the thread that drains the queue.
        /// </summary>
        private void BeginSendCommand<T>(DefaultArgs arguments, string methodName, Action<T> responseHandler) where T : DefaultResponse, new()
        {
            T Call()
            {
                return SendCommand<T>(arguments, methodName);
            }

            Enqueue(responseHandler == null ? (Action)(() => { Call(); }) : () => responseHandler(Call()));
        }

        private void Enqueue(Action call)
        {
            _queuedCalls.Enqueue(call);
            SendQueuedCommands();
        }

        /// <summary>
        /// Each enqueue starts its own thread-pool task. If calls A and B are enqueued close
        /// together, the first task to take the lock may run both, and the other task then finds
        /// the queue empty and exits.
        /// </summary>
        private void SendQueuedCommands()
        {
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                lock (_processQueueLock)
                {
                    while (_queuedCalls.TryDequeue(out var sendCommand))
                    {
                        try
                        {
                            sendCommand();
                        }
                        catch (Exception e)
                        {
                            // A failing call is logged and the loop goes on, so one exception does
                            // not stop the later queued calls.
                            _logger.Error(e, "Failed to send queued command.");
                        }
                    }
                }
            });
        }

    }
}
