/*
 * Extends the broker contract with dispatch overloads that take a not-found strategy, each paired
 * with an untyped, single-item or collection response handler.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    public interface IExtendedAcpMessageBroker : IAcpMessageBroker
    {
        void DispatchRequest(Request request, ResourceNotFoundStrategy strategy, ResponseHandler responseHandler);

        void DispatchRequest<T>(Request request, ResourceNotFoundStrategy strategy, ResponseHandler<T> responseHandler);

        void DispatchRequest<T>(Request request, ResourceNotFoundStrategy strategy, CollectionResponseHandler<T> responseHandler);
    }
}
