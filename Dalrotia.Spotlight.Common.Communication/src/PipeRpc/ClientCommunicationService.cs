/*
 * Acts as the client-side RPC proxy for one host service over a named pipe. SendCommand holds a
 * lock across an optional retry policy and first returns any debug override. Otherwise it asks the
 * connection service client to connect and uses this instance's own pipe if it is still up. If
 * not, it asks that client to create a host service and connects to the pipe name it returns.
 * Events from the base class are queued on an event loop (strict ordering) or run on a thread-pool
 * task, then dispatched by reflection to an event field of a service resolved from the container.
 * Non-master instances drop their pipe when the connection service client raises Connected.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Communication.Common;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Retries;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Development;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Threading;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    /// <summary>
    /// Exported to the container as IClientCommunicationService with transient reuse, so each
    /// resolve yields a separate instance with its own pipe, locks and event loop.
    /// </summary>
    [ExportEx(typeof(IClientCommunicationService), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ClientCommunicationService : ClientPipeService, IClientCommunicationService
    {
        /// <summary>
        /// Wraps the injected lazy client, so the Connected handler is attached once, on first use
        /// of ConnectionServiceClient, rather than forcing the client into existence in the
        /// constructor.
        /// </summary>
        private readonly Lazy<IConnectionServiceClient> _connectionServiceClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ClientCommunicationService>(Component.Communication);
        private readonly ITaskRunner _taskRunner;
        private readonly IContainer _container;
        /// <summary>
        /// Held for a whole SendCommand including every retry, so commands on one instance never
        /// interleave on the pipe.
        /// </summary>
        private readonly object _sendLock = new object();
        /// <summary>
        /// Serializes Connect(string) and Disconnect. SendCommandInternal reaches Connect while
        /// holding _sendLock, so the order taken is always send lock, then connect lock.
        /// </summary>
        private readonly object _connectLock = new object();
        private readonly IAsyncEventLoop _eventLoop;
        private readonly IDebugOverrides _debugOverrides;

        public ClientCommunicationService(
            INamedPipeTextStreamFactory namedPipeTextStreamFactory,
            ITaskRunner taskRunner,
            IContainer container,
            IAsyncEventLoop eventLoop,
            IDebugOverrides debugOverrides,
            Lazy<IConnectionServiceClient> connectionServiceClient) : base(namedPipeTextStreamFactory, taskRunner)
        {
            _container = container;
            _taskRunner = taskRunner;
            _eventLoop = eventLoop;
            _debugOverrides = debugOverrides;
            // Lazy<T> created this way is thread-safe by default, so the factory and its event
            // subscription run at most once even if several threads read ConnectionServiceClient
            // together.
            _connectionServiceClient = new Lazy<IConnectionServiceClient>(() =>
            {
                var service = connectionServiceClient.Value;
                service.Connected += OnConnectionServiceClientConnected;
                return service;
            });
            // Started with no cancellation, so events queued under IsStrictEventOrdering are
            // processed for as long as the loop runs.
            _eventLoop.StartProcessing(CancellationToken.None);
        }

        /// <summary>   
        /// When true, the service stays connected when the connection service client connects.
        /// </summary> 
        public bool IsMaster { get; set; }

        /// <summary>   
        /// If true, all event messages will be queued. Otherwise they will be processed in a free-thread (task) 
        /// </summary>
        public bool IsStrictEventOrdering { get; set; }

        /// <summary>
        /// Defines sending commands retry policy.
        /// </summary>
        public ICommunicationServiceRetryPolicy RetryPolicy { get; set; }

        public IConnectionServiceClient ConnectionServiceClient => _connectionServiceClient.Value;

        /// <summary>
        /// PipeName is replaced under the lock even when a connection already exists. In that case
        /// the existing connection is reported as Success without reconnecting, because
        /// IsConnected(false) never reconnects.
        /// </summary>
        public DefaultResponse Connect(string hostServicePipeName)
        {
            try
            {
                _logger.Verbose("Connecting to pipe {HostServicePipeName}", hostServicePipeName);
                lock (_connectLock)
                {
                    PipeName = hostServicePipeName;
                    if (!IsConnected(false))
                    {
                        return Connect();
                    }
                }
                _logger.Warning("Communication service is already connected");
                return new DefaultResponse { Response = EResponse.Success };
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Cannot connect to host.");
            }

            // Reached only when an exception escaped the lock block, so every thrown error is
            // reported as ConnectionFailed.
            return new DefaultResponse { Response = EResponse.ConnectionFailed };
        }

        /// <summary>
        /// Returns UnknownError rather than Success when there is no live connection to close.
        /// </summary>
        public DefaultResponse Disconnect()
        {
            lock (_connectLock)
            {
                if (!IsConnected(false))
                {
                    return new DefaultResponse { Response = EResponse.UnknownError };
                }
                base.Disconnect();
                return new DefaultResponse { Response = EResponse.Success };
            }
        }

        /// <summary>
        /// Hides the protected base method with a public one of the same signature, so the check is
        /// callable from outside.
        /// </summary>
        public new bool IsConnected(bool reconnectIfConnectionLost)
        {
            return base.IsConnected(reconnectIfConnectionLost);
        }

        /// <summary>
        /// The attempt counter is read before it is incremented. The first call sees 0 and logs
        /// nothing, while the first retry sees 1, leaves the counter at 2 and logs "attempt 2".
        /// </summary>
        public T SendCommand<T>(Type type, string registrationName, string methodName, DefaultArgs arguments) where T : DefaultResponse, new()
        {
            lock (_sendLock)
            {
                var attempt = 0;
                // Falls back to NoRetryPolicy.Instance when RetryPolicy is null, so callers need
                // not set a policy.
                return (RetryPolicy ?? NoRetryPolicy.Instance).Run(() =>
                {
                    if (attempt++ > 0)
                    {
                        _logger.Information("Send command failed due to communication error. Retrying (attempt {Attempt})", attempt);
                    }
                    return SendCommandInternal<T>(type, registrationName, methodName, arguments);
                });
            }
        }

        /// <summary>
        /// Runs on the messenger's reader side. Handing work to the loop or a task keeps a slow
        /// handler from holding up reading; only the loop path preserves arrival order.
        /// </summary>
        protected override void OnEventMessageReceived(object sender, string message)
        {
            if (IsStrictEventOrdering)
            {
                _eventLoop.Enqueue(() =>
                {
                    ProcessEvent(message);
                });
                return;
            }

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                ProcessEvent(message);
            });
        }

        /// <summary>
        /// Deserializes the envelope, resolves the service named by the message's Type and reads
        /// the delegate stored in the field named by its Method. It then invokes each subscriber in
        /// turn. Missing type, field or subscribers end the call quietly after logging, and any
        /// other failure is caught by the outer handler.
        /// </summary>
        private void ProcessEvent(string message)
        {
            try
            {
                var msg = MessageEnvelope.Deserialize(message);
                if (!TryResolveService(msg.Message.Type, out var service))
                {
                    return;
                }
                // The lookup covers public and non-public instance fields, because an event's
                // delegate is read from a field with the event's name.
                var eventField = service.GetType().GetField(msg.Message.Method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (eventField == null)
                {
                    _logger.Error("Event method {Method} in type {Type} is not found", msg.Message.Method, msg.Message.Type);
                    return;
                }
                // A null value means the event currently has no subscribers.
                var eventDelegate = (MulticastDelegate)eventField.GetValue(service);
                if (eventDelegate == null)
                {
                    _logger.Verbose("Event method {Method} in type {Type} has no delegates", msg.Message.Method, msg.Message.Type);
                    return;
                }
                // Each subscriber runs inside its own try block, so one throwing handler does not
                // stop the rest from being called.
                foreach (var invocation in eventDelegate.GetInvocationList())
                {
                    try
                    {
                        var executingMethodInfo = invocation.Method;
                        var executingMethodObj = invocation.Target;  
                        // Handlers receive the resolved service as sender. The event data is the
                        // ArgsMessage's Args when present, otherwise the whole message object.
                        executingMethodInfo.Invoke(executingMethodObj, new object[] { service, msg.Message is ArgsMessage argsMessage ? argsMessage.Args : (object)msg.Message });
                    }
                    catch (Exception ex)
                    {
                        _logger.Debug("Raw event message data: {Message}", message);
                        _logger.Error(ex, "Unhandled exception executing event {Method}.", msg.Message.Method);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unknown error processing received event");
            }
        }

        /// <summary>
        /// Steps run in a fixed order: validate input, return a debug override, make sure the
        /// connection service client is connected, then use or create this instance's own pipe
        /// before sending.
        /// </summary>
        private T SendCommandInternal<T>(Type type, string registrationName, string methodName, DefaultArgs arguments) where T : DefaultResponse, new()
        {
            if (string.IsNullOrEmpty(methodName) || arguments == null)
            {
                _logger.Error("Invalid SendRequest parameters");
                return new T { Response = EResponse.UnknownError };
            }

            // Check and return debug override response
            var fullName = type.FullName;
            // The override key is the type's full name, a dot and the method name, e.g. "Ns.IFoo"
            // with "GetBar" gives "Ns.IFoo.GetBar". A non-null override is returned without
            // touching any pipe.
            var methodOverride = _debugOverrides.Get<T>(fullName + "." + methodName).ValueOrDefault();
            if (methodOverride != null)
            {
                return methodOverride;
            }

            // Reading ConnectionServiceClient here is what first triggers the lazy subscription to
            // Connected.
            var hostConnectResult = ConnectionServiceClient.Connect();
            if (hostConnectResult.Response != EResponse.Success)
            {
                _logger.Warning("Connection to host is not initialized ({Name}:{Method})", methodName, arguments.Method);
                return new T { Response = EResponse.ConnectionFailed };
            }

            // Passing true lets a dropped stream be reconnected to the current PipeName before
            // falling back to creating a new host service.
            if (IsConnected(true))
            {
                return SendCommand(arguments, methodName).CreateResponse<T>();
            }

            // Sends the service type, the registration name and this process's id; the reply's
            // PipeName is the pipe this instance then connects to.
            var response = ConnectionServiceClient.CreateService(new ConnectionCreateServiceArgs
            {
                ServiceType = fullName,
                ServiceRegistrationName = registrationName,
                ClientProcessId = Process.GetCurrentProcess().Id
            });
            if (response.Response != EResponse.Success || string.IsNullOrEmpty(response.PipeName))
            {
                _logger.Warning("Cannot create host service");
                return new T { Response = EResponse.UnknownError };
            }

            // Goes through the public Connect, so the connect lock is taken while _sendLock is
            // already held.
            var connectRes = Connect(response.PipeName);
            if (connectRes.Response != EResponse.Success)
            {
                _logger.Error("Cannot connect to host service");
                return new T { Response = EResponse.UnknownError };
            }

            return SendCommand(arguments, methodName).CreateResponse<T>();
        }

        /// <summary>
        /// After a non-master instance disconnects, its next SendCommand finds IsConnected(true)
        /// false and goes back through CreateService.
        /// </summary>
        private void OnConnectionServiceClientConnected(object sender, EventArgs args)
        {
            if (IsMaster)
            {
                return;
            }
            Disconnect();
        }

        /// <summary>
        /// Resolves with IfUnresolved.Throw, so every resolve failure arrives as a
        /// ContainerException and becomes a false return. A disposed container is logged as a
        /// warning and other container errors as errors. Exceptions of other types propagate to the
        /// caller.
        /// </summary>
        private bool TryResolveService(string type, out object instance)
        {
            instance = null;
            var serviceType = TypeResolver.TryGetType(type).ValueOrDefault();
            try
            {
                if (serviceType == null)
                {
                    _logger.Error("Event type null is not found");
                    return false;
                }
                instance = _container.Resolve(serviceType, IfUnresolved.Throw);
                return true;
            }
            catch (ContainerException ex)
            {
                if (ex.Error == Error.ContainerIsDisposed || _container.IsDisposed)
                {
                    _logger.Warning("Could not resolve service of type {Type}: container is disposed", serviceType);
                }
                else
                {
                    _logger.Error(ex, "Event type {Type} is not found", serviceType);
                }
                return false;
            }
        }
    }
}
