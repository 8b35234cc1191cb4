// Replaces Dalrotia.Acp.AcpMessageBroker of the maker's Dalrotia.Acp library: the in-process message bus.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Acp
{
    /// <summary>
    /// Routes each request to the registered resource whose location serves it most specifically, runs the
    /// resource's handler on the thread pool and hands the response (matched by Id) to the requester's handler.
    /// A handler that throws is answered with 500. Notifications reach subscribers in the order dispatched, on a
    /// background thread. Registering or removing a resource is announced as a POST or DELETE notification on
    /// "/resources" of this broker's host, where a GET lists the registered locations.
    /// </summary>
    public class AcpMessageBroker : IAcpMessageBroker
    {
        public const string ResourcesPath = "/resources";
        public const string ResourceLocationTypeName = "resource-locations";

        private readonly object _lock = new object();
        private readonly Dictionary<string, Registration> _registrations = new Dictionary<string, Registration>();
        private readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>();
        private readonly Dictionary<string, ResponseHandler> _pendingRequests = new Dictionary<string, ResponseHandler>();
        private Task _notificationTail = Task.CompletedTask;
        private IResourceNotFoundBehaviour _resourceNotFoundBehaviour = new RespondNotFoundBehavior();

        public AcpMessageBroker(string hostName)
        {
            HostName = hostName;
            RegisterResource(new ResourceLocation(hostName, ResourcesPath), HandleResourcesRequest);
        }

        public string HostName { get; }

        public IResourceNotFoundBehaviour ResourceNotFoundBehaviour
        {
            get => _resourceNotFoundBehaviour;
            set => _resourceNotFoundBehaviour = value ?? new RespondNotFoundBehavior();
        }

        public void DispatchRequest(Request request, ResponseHandler responseHandler)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrEmpty(request.Id))
            {
                request.Id = Guid.NewGuid().ToString();
            }

            Registration registration;
            lock (_lock)
            {
                registration = FindRegistration(new ResourceLocation(request.Host, request.Path));
                if (registration != null && responseHandler != null)
                {
                    _pendingRequests[request.Id] = responseHandler;
                }
            }

            if (registration == null)
            {
                ResourceNotFoundBehaviour.ProcessUnhandledRequest(new RequestCallInfo(request, responseHandler));
                return;
            }

            Task.Run(() => InvokeRequestHandler(registration, request));
        }

        public void DispatchRequest<T>(Request request, ResponseHandler<T> responseHandler)
        {
            DispatchRequest(request, response => responseHandler?.Invoke(Response<T>.ConvertFrom(response)));
        }

        public void DispatchRequest<T>(Request request, CollectionResponseHandler<T> responseHandler)
        {
            DispatchRequest(request, response => responseHandler?.Invoke(CollectionResponse<T>.ConvertFrom(response)));
        }

        /// <summary>A response whose Id no requester waits for (already answered, or never asked) is dropped.</summary>
        public void HandleResponse(Response response)
        {
            if (response?.Id == null)
            {
                return;
            }

            ResponseHandler handler;
            lock (_lock)
            {
                if (!_pendingRequests.TryGetValue(response.Id, out handler))
                {
                    return;
                }

                _pendingRequests.Remove(response.Id);
            }

            try
            {
                handler(response);
            }
            catch (Exception e)
            {
                Trace.TraceError("ACP response handler for {0} failed: {1}", response.Id, e);
            }
        }

        public void DispatchNotification(Notification notification)
        {
            if (notification == null)
            {
                return;
            }

            lock (_lock)
            {
                _notificationTail = _notificationTail.ContinueWith(_ => DeliverNotification(notification), TaskScheduler.Default);
            }
        }

        public string RegisterResource(ResourceLocation resourceLocation, RequestHandler requestHandler)
        {
            if (resourceLocation == null)
            {
                throw new ArgumentNullException(nameof(resourceLocation));
            }

            if (requestHandler == null)
            {
                throw new ArgumentNullException(nameof(requestHandler));
            }

            var id = Guid.NewGuid().ToString();
            lock (_lock)
            {
                _registrations[id] = new Registration(id, resourceLocation, requestHandler);
            }

            ResourceNotFoundBehaviour.OnResourceRegistered(resourceLocation, requestHandler);
            DispatchNotification(CreateResourcesNotification("POST", id, resourceLocation));
            return id;
        }

        public string RegisterResource<T>(ResourceLocation resourceLocation, RequestHandler<T> requestHandler)
        {
            if (requestHandler == null)
            {
                throw new ArgumentNullException(nameof(requestHandler));
            }

            return RegisterResource(resourceLocation, request => requestHandler(Request<T>.ConvertFrom(request)));
        }

        public void UnregisterResource(string registrationId)
        {
            Registration registration;
            lock (_lock)
            {
                if (registrationId == null || !_registrations.TryGetValue(registrationId, out registration))
                {
                    return;
                }

                _registrations.Remove(registrationId);
            }

            DispatchNotification(CreateResourcesNotification("DELETE", registrationId, registration.Location));
        }

        public bool IsResourceRegistered(ResourceLocation resourceLocation)
        {
            lock (_lock)
            {
                return _registrations.Values.Any(r => r.Location.Equals(resourceLocation));
            }
        }

        public IReadOnlyCollection<ResourceLocation> GetRegisteredResourceLocations()
        {
            lock (_lock)
            {
                return _registrations.Values.OrderBy(r => r.Sequence).Select(r => r.Location).ToList();
            }
        }

        public string CreateSubscription(ResourceLocation resourceLocation, NotificationHandler notificationHandler)
        {
            if (resourceLocation == null)
            {
                throw new ArgumentNullException(nameof(resourceLocation));
            }

            if (notificationHandler == null)
            {
                throw new ArgumentNullException(nameof(notificationHandler));
            }

            var id = Guid.NewGuid().ToString();
            lock (_lock)
            {
                _subscriptions[id] = new Subscription(resourceLocation, notificationHandler);
            }

            return id;
        }

        public string CreateSubscription<T>(ResourceLocation resourceLocation, NotificationHandler<T> notificationHandler)
        {
            if (notificationHandler == null)
            {
                throw new ArgumentNullException(nameof(notificationHandler));
            }

            return CreateSubscription(resourceLocation, notification => notificationHandler(Notification<T>.ConvertFrom(notification)));
        }

        public void RemoveSubscription(string subscriptionId)
        {
            lock (_lock)
            {
                if (subscriptionId != null)
                {
                    _subscriptions.Remove(subscriptionId);
                }
            }
        }

        private Registration FindRegistration(ResourceLocation target)
        {
            return _registrations.Values
                .Where(r => r.Location.CheckMatch(target))
                .OrderByDescending(r => r.Location.Specificity)
                .ThenBy(r => r.Sequence)
                .FirstOrDefault();
        }

        private void InvokeRequestHandler(Registration registration, Request request)
        {
            try
            {
                registration.Handler(request);
            }
            catch (Exception e)
            {
                Trace.TraceError("ACP resource {0} failed on {1} {2}: {3}", registration.Location, request.Verb, request.Path, e);
                HandleResponse(Response.Create(request.Id, HttpStatusCode.InternalServerError, new SingleResourceDocument<object>
                {
                    Errors = new List<Error>
                    {
                        new Error
                        {
                            Status = ((int)HttpStatusCode.InternalServerError).ToString(),
                            Title = "Request handler failed",
                            Detail = e.Message
                        }
                    }
                }));
            }
        }

        private void DeliverNotification(Notification notification)
        {
            List<Subscription> subscriptions;
            var location = new ResourceLocation(notification.Sender, notification.Path);
            lock (_lock)
            {
                subscriptions = _subscriptions.Values.Where(s => s.Location.CheckMatch(location)).OrderBy(s => s.Sequence).ToList();
            }

            foreach (var subscription in subscriptions)
            {
                try
                {
                    subscription.Handler(notification);
                }
                catch (Exception e)
                {
                    Trace.TraceError("ACP subscriber of {0} failed: {1}", subscription.Location, e);
                }
            }
        }

        private void HandleResourcesRequest(Request request)
        {
            if (!string.Equals(request.Verb, "GET", StringComparison.OrdinalIgnoreCase))
            {
                HandleResponse(Response.Create(request.Id, HttpStatusCode.MethodNotAllowed));
                return;
            }

            List<Resource<ResourceLocation>> resources;
            lock (_lock)
            {
                resources = _registrations.Values.OrderBy(r => r.Sequence).Select(r => CreateLocationResource(r.Id, r.Location)).ToList();
            }

            HandleResponse(Response.CreateCollection(request.Id, HttpStatusCode.OK, new CollectionResourceDocument<ResourceLocation> { Data = resources }));
        }

        private Notification CreateResourcesNotification(string verb, string registrationId, ResourceLocation location)
        {
            return Notification.Create(verb, ResourcesPath, HostName, new SingleResourceDocument<ResourceLocation>
            {
                Data = CreateLocationResource(registrationId, location)
            });
        }

        private static Resource<ResourceLocation> CreateLocationResource(string id, ResourceLocation location)
        {
            return new Resource<ResourceLocation>
            {
                Id = id,
                Type = ResourceLocationTypeName,
                Attributes = new ResourceLocation(location.Host, location.Path)
            };
        }

        private static long _sequence;

        private sealed class Registration
        {
            public Registration(string id, ResourceLocation location, RequestHandler handler)
            {
                Id = id;
                Location = location;
                Handler = handler;
                Sequence = System.Threading.Interlocked.Increment(ref _sequence);
            }

            public string Id { get; }

            public ResourceLocation Location { get; }

            public RequestHandler Handler { get; }

            public long Sequence { get; }
        }

        private sealed class Subscription
        {
            public Subscription(ResourceLocation location, NotificationHandler handler)
            {
                Location = location;
                Handler = handler;
                Sequence = System.Threading.Interlocked.Increment(ref _sequence);
            }

            public ResourceLocation Location { get; }

            public NotificationHandler Handler { get; }

            public long Sequence { get; }
        }
    }
}
