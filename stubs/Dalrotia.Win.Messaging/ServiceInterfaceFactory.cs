// Replaces Dalrotia.Win.Messaging's client end: IServiceLocator, PipeChannelFactory and ServiceInterfaceFactory, which open an IService on the pipe of a named service.
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Win.Messaging
{
    /// <summary>
    /// Gives the URL of a named service, "pipe://PIPE/SERVICE" for a service on the pipe PIPE, or
    /// an empty string for a service it does not know.
    /// </summary>
    public interface IServiceLocator
    {
        string GetServiceUrl(string serviceName);
    }

    public class PipeChannelFactory
    {
        public const int ConnectTimeoutMilliseconds = 2000;

        /// <summary>Throws TimeoutException when no server listens on the pipe.</summary>
        public Channel Connect(string pipeName)
        {
            var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                pipe.Connect(ConnectTimeoutMilliseconds);
            }
            catch
            {
                pipe.Dispose();
                throw;
            }

            return new Channel(pipe);
        }
    }

    public class ServiceInterfaceFactory
    {
        private readonly IServiceLocator _locator;
        private readonly PipeChannelFactory _channelFactory;

        public ServiceInterfaceFactory(IServiceLocator locator, PipeChannelFactory channelFactory)
        {
            _locator = locator;
            _channelFactory = channelFactory;
        }

        public IService CreateServiceInterface(string serviceName)
        {
            return new ServiceInterface(_channelFactory.Connect(GetPipeName(serviceName)));
        }

        private string GetPipeName(string serviceName)
        {
            const string scheme = "pipe://";
            var url = _locator.GetServiceUrl(serviceName) ?? string.Empty;
            if (!url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"No pipe URL for the service {serviceName}: '{url}'", nameof(serviceName));
            }

            var path = url.Substring(scheme.Length);
            var slash = path.IndexOf('/');
            return slash < 0 ? path : path.Substring(0, slash);
        }
    }

    /// <summary>
    /// A remote service: requests go out with an id and their response or error comes back to the
    /// callbacks; a subscription asks the service for the notifications of one command.
    /// </summary>
    internal sealed class ServiceInterface : IService
    {
        private readonly Channel _channel;
        private readonly ConcurrentDictionary<string, (Action<Message> OnResponse, Action<Message> OnError)> _pending = new ConcurrentDictionary<string, (Action<Message>, Action<Message>)>();
        private readonly ConcurrentDictionary<string, Action<Message>> _subscriptions = new ConcurrentDictionary<string, Action<Message>>();

        public ServiceInterface(Channel channel)
        {
            _channel = channel;
            _channel.Received += OnReceived;
            _channel.Start();
        }

        public void Request(Message message, Action<Message> onResponse, Action<Message> onError)
        {
            if (message.Id != null)
            {
                _pending[message.Id] = (onResponse, onError);
            }

            _channel.Send(message);
        }

        public void Subscribe(string messageCommand, Action<Message> onMessage)
        {
            _subscriptions[messageCommand] = onMessage;
            _channel.Send(Router.SubscriptionMessage(Router.Subscribe, messageCommand));
        }

        public void Unsubscribe(string messageCommand, Action<Message> onMessage)
        {
            _subscriptions.TryRemove(messageCommand, out _);
            _channel.Send(Router.SubscriptionMessage(Router.Unsubscribe, messageCommand));
        }

        public void Dispose()
        {
            _channel.Dispose();
        }

        private void OnReceived(Message message)
        {
            if (message.Type == MessageType.Notification || message.Type == MessageType.Request)
            {
                if (_subscriptions.TryGetValue(message.Method, out var onMessage))
                {
                    onMessage(message);
                }
            }
            else if (message.Id != null && _pending.TryRemove(message.Id, out var callbacks))
            {
                (message.Type == MessageType.Error ? callbacks.OnError : callbacks.OnResponse)?.Invoke(message);
            }
        }
    }
}
