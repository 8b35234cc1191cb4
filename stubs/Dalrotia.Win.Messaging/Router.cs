// Replaces Dalrotia.Win.Messaging's service end: PipeCommunicatorServer (pipe server for many clients), Multiplexer, Router, ReflectionService and the Routing attribute.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Win.Messaging
{
    /// <summary>Accepts clients on a named pipe, each on its own channel.</summary>
    public sealed class PipeCommunicatorServer : IDisposable
    {
        private readonly string _pipeName;
        private readonly PipeSecurity _security;
        private readonly List<Channel> _channels = new List<Channel>();
        private NamedPipeServerStream _listening;
        private bool _stopped;

        public PipeCommunicatorServer(string pipeName, PipeSecurity security)
        {
            _pipeName = pipeName;
            _security = security;
        }

        public event Action<Channel> Connected;

        public void Start()
        {
            Task.Factory.StartNew(AcceptLoop, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            lock (_channels)
            {
                _stopped = true;
                _listening?.Dispose();
                _channels.ForEach(c => c.Dispose());
                _channels.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                NamedPipeServerStream pipe;
                lock (_channels)
                {
                    if (_stopped)
                    {
                        return;
                    }

                    pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, _security);
                    _listening = pipe;
                }

                try
                {
                    pipe.WaitForConnection();
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    continue;
                }

                var channel = new Channel(pipe);
                lock (_channels)
                {
                    _channels.Add(channel);
                }

                channel.Closed += (sender, args) =>
                {
                    lock (_channels)
                    {
                        _channels.Remove(channel);
                    }
                };
                Connected?.Invoke(channel);
                channel.Start();
            }
        }
    }

    /// <summary>Brings the messages of every client of a server together, each with the channel to answer on.</summary>
    public sealed class Multiplexer
    {
        public Multiplexer(PipeCommunicatorServer server)
        {
            server.Connected += channel => channel.Received += message => Received?.Invoke(message, channel);
        }

        public event Action<Message, Channel> Received;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RoutingAttribute : Attribute
    {
        public RoutingAttribute(string route)
        {
            Route = route;
        }

        public string Route { get; }
    }

    /// <summary>Answers requests with the target's method whose Routing attribute names the request's method.</summary>
    public sealed class ReflectionService : IService
    {
        private readonly object _target;

        public ReflectionService(object target)
        {
            _target = target;
        }

        public IEnumerable<string> Routes => Methods.Select(m => m.GetCustomAttribute<RoutingAttribute>().Route);

        private IEnumerable<MethodInfo> Methods => _target.GetType().GetMethods().Where(m => m.GetCustomAttribute<RoutingAttribute>() != null);

        public void Request(Message message, Action<Message> onResponse, Action<Message> onError)
        {
            var method = Methods.First(m => m.GetCustomAttribute<RoutingAttribute>().Route == message.Method);
            try
            {
                var parameters = method.GetParameters();
                var args = parameters.Length == 0 ? new object[0] : new[] { message.Params?.ToObject(parameters[0].ParameterType) };
                var result = method.Invoke(_target, args);
                onResponse(Message.CreateResponse(message, result == null ? null : JToken.FromObject(result)));
            }
            catch (TargetInvocationException e)
            {
                onError(Message.CreateError(message, e.InnerException?.Message));
            }
        }

        public void Subscribe(string messageCommand, Action<Message> onMessage)
        {
        }

        public void Unsubscribe(string messageCommand, Action<Message> onMessage)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Hands each request or notification to the service routed for its method, and each
    /// subscription to the service routed for its command, whose messages then go to that client.
    /// </summary>
    public sealed class Router
    {
        internal const string Subscribe = "subscribe";
        internal const string Unsubscribe = "unsubscribe";
        private readonly ConcurrentDictionary<string, IService> _routes = new ConcurrentDictionary<string, IService>();
        private readonly ConcurrentDictionary<(Channel, string), Action<Message>> _subscriptions = new ConcurrentDictionary<(Channel, string), Action<Message>>();

        public Router(Multiplexer multiplexer)
        {
            multiplexer.Received += OnReceived;
        }

        public void AddRoute(string route, IService service)
        {
            _routes[route] = service;
        }

        public void AddAllRoutes(ReflectionService service)
        {
            foreach (var route in service.Routes)
            {
                AddRoute(route, service);
            }
        }

        internal static Message SubscriptionMessage(string method, string command)
        {
            var message = Message.CreateNotification(method);
            message.Params = new JObject { ["command"] = command };
            return message;
        }

        private void OnReceived(Message message, Channel channel)
        {
            if (message.Method == Subscribe || message.Method == Unsubscribe)
            {
                var command = (string)message.Params?["command"];
                if (command == null || !_routes.TryGetValue(command, out var target))
                {
                    return;
                }

                if (message.Method == Subscribe)
                {
                    Action<Message> send = channel.Send;
                    _subscriptions[(channel, command)] = send;
                    target.Subscribe(command, send);
                }
                else if (_subscriptions.TryRemove((channel, command), out var send))
                {
                    target.Unsubscribe(command, send);
                }

                return;
            }

            if (message.Type != MessageType.Request && message.Type != MessageType.Notification)
            {
                return;
            }

            Action<Message> answer = message.Type == MessageType.Request ? channel.Send : (Action<Message>)(m => { });
            if (!_routes.TryGetValue(message.Method, out var service))
            {
                answer(Message.CreateError(message, $"Method {message.Method} not found."));
                return;
            }

            Task.Run(() => service.Request(message, answer, answer));
        }
    }
}
