/*
 * Specializes the base provider for list resources. The GET is dispatched through the broker for a
 * collection of T and queued until the target resource is available. Only an OK response's data
 * list is passed on to be compared, stored and cached.
 */
using System.Collections.Generic;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    public abstract class CollectionResourceProvider<T> : BaseResourceProvider<T, List<Resource<T>>>
    {
        protected CollectionResourceProvider(string cacheDataKey, IExtendedAcpMessageBroker acpMessageBroker, IGlobalSettings settings, ResourceLocation dataResourceLocation, ResourceLocation notificationResourceLocation)
            : base(cacheDataKey, acpMessageBroker, settings, dataResourceLocation, notificationResourceLocation)
        {
        }

        protected override void RequestResourceImpl(Request request)
        {
            AcpMessageBroker.DispatchRequest<T>(request, ResourceNotFoundStrategy.QueueUntilAvailable,
                response =>
                {
                    // Any other status code is ignored, which leaves the current value and the
                    // cache as they were.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        OnResourceReceived(response.Payload?.Data);
                    }
                });
        }
    }
}
