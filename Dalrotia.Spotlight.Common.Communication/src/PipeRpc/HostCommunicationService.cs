/*
 * Host side of the pipe RPC. SendEvent writes the event name, access token and source type's full
 * name onto the arguments, then queues them or sends them from a thread-pool task. Start checks
 * cancellation, pipe name and parent, refuses a pipe already connected, records the parent and
 * connects. Stop disconnects under the same lock and reports whether any server stream is still
 * connected.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Threading;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    public sealed  class HostCommunicationService : HostPipeService, IHostCommunicationService
    {
        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostCommunicationService>(Component.Communication);
        private readonly object _startLock = new object();

        private bool _stopping;

        public HostCommunicationService(INamedPipeTextStreamFactory streamFactory, IAsyncEventLoop eventLoop, ITaskRunner taskRunner) : base(streamFactory, eventLoop, taskRunner)
        {
            _taskRunner = taskRunner;
        }

        public event EventHandler<EventArgs> ApiMethodCalling;

        /// <summary>
        /// The arguments object is changed in place. Type and Method are the fields
        /// ClientCommunicationService.ProcessEvent reads to find the service and its event field.
        /// </summary>
        public void SendEvent(Type type, string eventName, DefaultArgs arguments)
        {
            arguments.Method = eventName;
            arguments.Token = AccessToken;
            arguments.Type = type.FullName;

            if (IsStrictEventOrdering)
            {
                EnqueueEvent(arguments);
            }
            else
            {
                // Fire-and-forget, so events sent this way have no guaranteed order relative to
                // one another.
                _taskRunner.StartOnThreadPoolThread(() => SendEventAsync(arguments));
            }
        }

        /// <summary>
        /// The cancellation and stopping check happens before the lock is taken. Both a bad pipe
        /// name and a parent differing from one already recorded return InvalidPipeName.
        /// </summary>
        public DefaultResponse Start(HostCommunicationStartArgs args)
        {
            if (CancellationToken.IsCancellationRequested || _stopping)
            {
                _logger.Warning("Communication is cancelled for {PipeName} ({Stopping})", args.PipeName, _stopping);
                return new DefaultResponse { Response = EResponse.Cancelled };
            }

            lock (_startLock)
            {
                if (string.IsNullOrWhiteSpace(args.PipeName))
                {
                    _logger.Error("Invalid pipe name: ({PipeName})", args.PipeName);
                    return new DefaultResponse { Response = EResponse.InvalidPipeName };
                }

                if ((ParentObject != null && ParentObject != args.ParentObject) ||
                    (ParentType != null && ParentType != args.ParentType))
                {
                    _logger.Error("Invalid {V} or {V1} ({PipeName})", nameof(ParentObject), nameof(ParentType), args.PipeName);
                    return new DefaultResponse { Response = EResponse.InvalidPipeName };
                }

                if (ServerStreams.IsAlreadyConnected(args.PipeName))
                {
                    _logger.Error("Communication already started ({PipeName})", args.PipeName);
                    // Pending means the named pipe already has a connected stream; nothing is
                    // changed.
                    return new DefaultResponse { Response = EResponse.Pending };
                }

                ParentObject = args.ParentObject;
                ParentType = args.ParentType;
                // The result of Connect is not inspected, so Success here means the connect was
                // started with these arguments.
                Connect(args.PipeName, args.AllowMultipleClients);
                return new DefaultResponse { Response = EResponse.Success };
            }
        }

        /// <summary>
        /// _stopping is set while Disconnect runs and is reset in finally, so a later Start can
        /// proceed even if Disconnect throws. Returns true when no server stream remains connected.
        /// </summary>
        public bool Stop()
        {
            lock (_startLock)
            {
                _stopping = true;
                try
                {
                    Disconnect();
                }
                finally
                {
                    _stopping = false;
                }
                return !ServerStreams.IsAnyConnected();
            }
        }

        /// <summary>
        /// Raises ApiMethodCalling with empty arguments each time the base class reports a received
        /// message.
        /// </summary>
        protected override void OnMessageReceived()
        {
            ApiMethodCalling?.Invoke(this, EventArgs.Empty);
        }
    }
}
