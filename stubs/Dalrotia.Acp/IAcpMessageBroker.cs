// Replaces Dalrotia.Acp.IAcpMessageBroker of the maker's Dalrotia.Acp library: the message bus that joins requesters, resources and subscribers.
using System.Collections.Generic;
using Dalrotia.Acp.Messages;

namespace Dalrotia.Acp
{
    public interface IAcpMessageBroker
    {
        /// <summary>The host name of this broker's own resources (for example "launcher").</summary>
        string HostName { get; }

        IResourceNotFoundBehaviour ResourceNotFoundBehaviour { get; set; }

        /// <summary>Sends a request to the resource serving its host and path; the handler gets the response with the same Id.</summary>
        void DispatchRequest(Request request, ResponseHandler responseHandler);

        void DispatchRequest<T>(Request request, ResponseHandler<T> responseHandler);

        void DispatchRequest<T>(Request request, CollectionResponseHandler<T> responseHandler);

        /// <summary>Hands a resource's answer to the handler of the request with the same Id.</summary>
        void HandleResponse(Response response);

        /// <summary>Delivers a notification to every subscription whose location covers its sender and path.</summary>
        void DispatchNotification(Notification notification);

        /// <summary>Serves a location; returns the registration id.</summary>
        string RegisterResource(ResourceLocation resourceLocation, RequestHandler requestHandler);

        string RegisterResource<T>(ResourceLocation resourceLocation, RequestHandler<T> requestHandler);

        void UnregisterResource(string registrationId);

        bool IsResourceRegistered(ResourceLocation resourceLocation);

        IReadOnlyCollection<ResourceLocation> GetRegisteredResourceLocations();

        /// <summary>Returns the subscription id.</summary>
        string CreateSubscription(ResourceLocation resourceLocation, NotificationHandler notificationHandler);

        string CreateSubscription<T>(ResourceLocation resourceLocation, NotificationHandler<T> notificationHandler);

        void RemoveSubscription(string subscriptionId);
    }
}
