using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    /// <summary>
    /// Provider for a resource that comes as a single document, stored and cached as that one resource.
    /// </summary>
    public abstract class SingleResourceProvider<T> : BaseResourceProvider<T, Resource<T>>
    {
        protected SingleResourceProvider(string cacheDataKey, IExtendedAcpMessageBroker acpMessageBroker, IGlobalSettings settings, ResourceLocation dataResourceLocation, ResourceLocation notificationResourceLocation)
            : base(cacheDataKey, acpMessageBroker, settings, dataResourceLocation, notificationResourceLocation)
        {
        }

        protected override void RequestResourceImpl(Request request)
        {
            // As for collections: queued until the resource becomes available; only 200 OK answers
            // update the value.
            AcpMessageBroker.DispatchRequest<T>(request, ResourceNotFoundStrategy.QueueUntilAvailable,
                response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        OnResourceReceived(response.Payload?.Data);
                    }
                });
        }
    }
}
