// Replaces NamedPipeAdapter, HandshakeProcessor, RemoteMessageProcessor and RemoteResourceRegistrator of the maker's Dalrotia.Acp library.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Dalrotia.Acp.Endpoints.NamedPipe.Monitor;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Acp.Endpoints.NamedPipe
{
    /// <summary>
    /// Joins one pipe client to the broker. Every message on the pipe is one ACP message as written by
    /// AcpMessageSerializer. The client may open with a HANDSHAKE request whose payload is
    /// {"name":..,"hosts":[..]}, answered with {"host":&lt;broker host&gt;,"endpoint":&lt;endpoint id&gt;}; with
    /// requireHandshake, nothing else is accepted before it. The client is listed in the endpoint repository
    /// while connected; when it goes, its subscriptions and resources are removed.
    /// </summary>
    public class NamedPipeAdapter
    {
        private readonly DuplexNamedPipeChannel _channel;
        private readonly HandshakeProcessor _handshakeProcessor;
        private readonly RemoteMessageProcessor _remoteMessageProcessor;
        private readonly IEndpointRepository _endpointRepository;
        private readonly NamedPipeAvailabilityMonitorFactory _availabilityMonitorFactory;
        private readonly string _hostName;
        private readonly bool _requireHandshake;
        private IDisposable _availabilityMonitor;
        private RemoteSession _session;

        public NamedPipeAdapter(
            DuplexNamedPipeChannel channel,
            HandshakeProcessor handshakeProcessor,
            RemoteMessageProcessor remoteMessageProcessor,
            IEndpointRepository endpointRepository,
            NamedPipeAvailabilityMonitorFactory availabilityMonitorFactory,
            string hostName,
            bool requireHandshake)
        {
            _channel = channel;
            _handshakeProcessor = handshakeProcessor;
            _remoteMessageProcessor = remoteMessageProcessor;
            _endpointRepository = endpointRepository;
            _availabilityMonitorFactory = availabilityMonitorFactory;
            _hostName = hostName;
            _requireHandshake = requireHandshake;
        }

        public string EndpointId => _session?.EndpointId;

        public void OnConnected(NamedPipeAuthenticationToken token)
        {
            _session = new RemoteSession(Guid.NewGuid().ToString(), SendMessage);
            _endpointRepository?.Add(new Endpoint(_session.EndpointId, string.Empty, "named-pipe", Array.Empty<string>()));
            _availabilityMonitor = _availabilityMonitorFactory?.Create(_channel, _channel.DisconnectClient);
        }

        public void ProcessMessage(string text)
        {
            Message message;
            try
            {
                message = AcpMessageSerializer.Instance.DeserializeFromJson(text);
            }
            catch (JsonException e)
            {
                Trace.TraceWarning("Unreadable ACP message on pipe {0}: {1}", _channel.PipeName, e.Message);
                return;
            }

            if (message == null || _session == null)
            {
                return;
            }

            if (_handshakeProcessor.IsHandshake(message))
            {
                var endpoint = _handshakeProcessor.Process(message, _session.EndpointId);
                _session.HandshakeDone = true;
                _session.Hosts = endpoint.Hosts.ToList();
                _endpointRepository?.Update(endpoint);
                SendMessage(_handshakeProcessor.CreateReply(message, _hostName, _session.EndpointId));
                return;
            }

            if (_requireHandshake && !_session.HandshakeDone)
            {
                if (message.IsRequest())
                {
                    SendMessage(Response.Create(message.Id, HttpStatusCode.Unauthorized));
                }

                return;
            }

            _remoteMessageProcessor.Process(message, _session);
        }

        public void OnDisconnected()
        {
            _availabilityMonitor?.Dispose();
            _availabilityMonitor = null;
            if (_session == null)
            {
                return;
            }

            _remoteMessageProcessor.Release(_session);
            _endpointRepository?.Remove(_session.EndpointId);
            _session = null;
        }

        private void SendMessage(Message message)
        {
            try
            {
                _channel.Send(AcpMessageSerializer.Instance.SerializeToJson(message));
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                Trace.TraceWarning("Cannot send on pipe {0}: {1}", _channel.PipeName, e.Message);
            }
        }
    }

    /// <summary>What the broker keeps for one connected client.</summary>
    public class RemoteSession
    {
        private readonly Action<Message> _send;

        public RemoteSession(string endpointId, Action<Message> send)
        {
            EndpointId = endpointId;
            _send = send;
        }

        public string EndpointId { get; }

        public bool HandshakeDone { get; set; }

        public List<string> Hosts { get; set; } = new List<string>();

        internal List<string> SubscriptionIds { get; } = new List<string>();

        internal Dictionary<string, ResourceLocation> SubscriptionLocations { get; } = new Dictionary<string, ResourceLocation>();

        public void Send(Message message) => _send(message);
    }

    /// <summary>Reads the HANDSHAKE request of a pipe client.</summary>
    public class HandshakeProcessor
    {
        public const string HandshakeVerb = "HANDSHAKE";

        public bool IsHandshake(Message message) => message.IsRequest() && string.Equals(message.Verb, HandshakeVerb, StringComparison.OrdinalIgnoreCase);

        /// <summary>The endpoint the client describes: {"name":..,"hosts":[..]}; both may be missing.</summary>
        public IEndpoint Process(Message handshake, string endpointId)
        {
            JObject payload = null;
            try
            {
                payload = string.IsNullOrWhiteSpace(handshake.Payload) ? null : JObject.Parse(handshake.Payload);
            }
            catch (JsonException)
            {
                // A handshake without a readable payload names no hosts.
            }

            var name = (string)payload?["name"];
            var hosts = (payload?["hosts"] as JArray)?.Select(h => (string)h).Where(h => !string.IsNullOrEmpty(h)) ?? Enumerable.Empty<string>();
            return new Endpoint(endpointId, name, "named-pipe", hosts);
        }

        public Response CreateReply(Message handshake, string hostName, string endpointId)
        {
            return Response.Create(handshake.Id, HttpStatusCode.OK, new JObject { ["host"] = hostName, ["endpoint"] = endpointId });
        }
    }

    /// <summary>
    /// Carries a pipe client's messages into the broker: requests are dispatched and their responses sent back;
    /// SUBSCRIBE / UNSUBSCRIBE requests open and close subscriptions whose notifications are sent to the client;
    /// POST and DELETE on "/resources" of the broker's host register and remove resources the client serves;
    /// responses and notifications from the client go to the broker.
    /// </summary>
    public class RemoteMessageProcessor
    {
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly RemoteResourceRegistrator _resourceRegistrator;
        private readonly string _hostName;

        public RemoteMessageProcessor(IAcpMessageBroker acpMessageBroker, RemoteResourceRegistrator resourceRegistrator, string hostName)
        {
            _acpMessageBroker = acpMessageBroker;
            _resourceRegistrator = resourceRegistrator;
            _hostName = hostName;
        }

        public void Process(Message message, RemoteSession session)
        {
            switch (message.Type)
            {
                case MessageType.Response:
                    _acpMessageBroker.HandleResponse(message as Response ?? new Response(message));
                    break;
                case MessageType.Notification:
                    var notification = message as Notification ?? new Notification(message);
                    if (string.IsNullOrEmpty(notification.Sender))
                    {
                        notification.Sender = session.Hosts.FirstOrDefault();
                    }

                    _acpMessageBroker.DispatchNotification(notification);
                    break;
                case MessageType.Request:
                    ProcessRequest(message as Request ?? new Request(message), session);
                    break;
            }
        }

        /// <summary>Removes what the client left behind.</summary>
        public void Release(RemoteSession session)
        {
            lock (session)
            {
                session.SubscriptionIds.ForEach(_acpMessageBroker.RemoveSubscription);
                session.SubscriptionIds.Clear();
                session.SubscriptionLocations.Clear();
            }

            _resourceRegistrator.UnregisterAll(session.EndpointId);
        }

        private void ProcessRequest(Request request, RemoteSession session)
        {
            var verb = request.Verb?.ToUpperInvariant();
            if (verb == StandardVerb.Subscribe.Value)
            {
                var location = new ResourceLocation(request.Host, request.Path);
                var id = _acpMessageBroker.CreateSubscription(location, session.Send);
                lock (session)
                {
                    session.SubscriptionIds.Add(id);
                    session.SubscriptionLocations[id] = location;
                }

                session.Send(Response.Create(request.Id, HttpStatusCode.OK, new JObject { ["id"] = id }));
                return;
            }

            if (verb == StandardVerb.Unsubscribe.Value)
            {
                var location = new ResourceLocation(request.Host, request.Path);
                List<string> ids;
                lock (session)
                {
                    ids = session.SubscriptionLocations.Where(s => s.Value.Equals(location)).Select(s => s.Key).ToList();
                    ids.ForEach(id =>
                    {
                        session.SubscriptionIds.Remove(id);
                        session.SubscriptionLocations.Remove(id);
                    });
                }

                ids.ForEach(_acpMessageBroker.RemoveSubscription);
                session.Send(Response.Create(request.Id, ids.Any() ? HttpStatusCode.OK : HttpStatusCode.NotFound));
                return;
            }

            if (IsResourcesRequest(request) && (verb == StandardVerb.Post.Value || verb == StandardVerb.Delete.Value))
            {
                session.Send(verb == StandardVerb.Post.Value
                    ? _resourceRegistrator.Register(Request<ResourceLocation>.ConvertFrom(request), session)
                    : _resourceRegistrator.Unregister(request, session));
                return;
            }

            _acpMessageBroker.DispatchRequest(request, response => session.Send(response));
        }

        private bool IsResourcesRequest(Request request)
        {
            return string.Equals(request.Host, _hostName, StringComparison.OrdinalIgnoreCase)
                   && request.Path != null
                   && ResourceLocation.IsSameOrParentPath(AcpMessageBroker.ResourcesPath, request.Path);
        }
    }

    /// <summary>Registers resources served by pipe clients: requests to them are sent over the pipe, answers come back as responses.</summary>
    public class RemoteResourceRegistrator
    {
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly Dictionary<string, string> _owners = new Dictionary<string, string>();
        private readonly object _lock = new object();

        public RemoteResourceRegistrator(IAcpMessageBroker acpMessageBroker)
        {
            _acpMessageBroker = acpMessageBroker;
        }

        /// <summary>POST /resources with a resource-locations document; answered 201 with the registration id.</summary>
        public Response Register(Request<ResourceLocation> request, RemoteSession session)
        {
            var location = request.Payload?.Data?.Attributes;
            if (string.IsNullOrEmpty(location?.Host) || string.IsNullOrEmpty(location.Path))
            {
                return Response.Create(request.Id, HttpStatusCode.BadRequest, new SingleResourceDocument<ResourceLocation>
                {
                    Errors = new List<Error> { new Error { Status = "400", Title = "Invalid resource location", Detail = "host and path are required" } }
                });
            }

            var id = _acpMessageBroker.RegisterResource(location, session.Send);
            lock (_lock)
            {
                _owners[id] = session.EndpointId;
            }

            return Response.Create(request.Id, HttpStatusCode.Created, new Resource<ResourceLocation>
            {
                Id = id,
                Type = AcpMessageBroker.ResourceLocationTypeName,
                Attributes = location
            });
        }

        /// <summary>DELETE /resources/{id}: only the client that registered a resource may remove it.</summary>
        public Response Unregister(Request request, RemoteSession session)
        {
            var id = request.Path.Split('?')[0].TrimEnd('/').Split('/').Last();
            lock (_lock)
            {
                if (!_owners.TryGetValue(id, out var owner) || owner != session.EndpointId)
                {
                    return Response.Create(request.Id, HttpStatusCode.NotFound);
                }

                _owners.Remove(id);
            }

            _acpMessageBroker.UnregisterResource(id);
            return Response.Create(request.Id, HttpStatusCode.OK);
        }

        public void UnregisterAll(string endpointId)
        {
            List<string> ids;
            lock (_lock)
            {
                ids = _owners.Where(o => o.Value == endpointId).Select(o => o.Key).ToList();
                ids.ForEach(id => _owners.Remove(id));
            }

            ids.ForEach(_acpMessageBroker.UnregisterResource);
        }
    }
}
