/*
 * Hosts the in-process message broker under the host name "launcher" and chooses per request what
 * happens when no resource matches. A request dispatched with QueueUntilAvailable is marked in the
 * shared not-found behaviour before dispatch and unmarked once it is answered. If it goes
 * unmatched, the queuing behaviour takes it. All other requests get the default not-found
 * handling.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Management;
using System.Net.Http;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    [ExportEx(typeof(IAcpMessageBroker))]
    [ExportEx(typeof(IExtendedAcpMessageBroker))]
    [ExportEx(typeof(IEarlyStartService))]
    public class AcpMessageBrokerService : AcpMessageBroker, IExtendedAcpMessageBroker, IEarlyStartService
    {
        private readonly PerRequestResourceNotFoundBehaviour _perRequestResourceNotFoundBehaviour;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AcpMessageBrokerService>();

        public AcpMessageBrokerService() : base("launcher")
        {
            // Touches the serializer singleton so it exists before the broker handles any message.
            var _ = AcpMessageSerializer.Instance;
            _perRequestResourceNotFoundBehaviour = new PerRequestResourceNotFoundBehaviour(this);
            // The behaviour holds a reference to this broker and replaces the base class's
            // not-found handling for every request.
            ResourceNotFoundBehaviour = _perRequestResourceNotFoundBehaviour;
        }

        public int Priority { get { return 100; } }

        public void Start()
        {
            _logger.Information($"Start {nameof(AcpMessageBrokerService)}");
        }

        /// <summary>
        /// Converts the untyped response into a typed one before calling the handler; strategy
        /// handling is shared through the untyped overload.
        /// </summary>
        public void DispatchRequest<T>(Request request, ResourceNotFoundStrategy strategy, ResponseHandler<T> responseHandler)
        {
            DispatchRequest(request, strategy, response => responseHandler(Response<T>.ConvertFrom(response)));
        }

        public void DispatchRequest<T>(Request request, ResourceNotFoundStrategy strategy, CollectionResponseHandler<T> responseHandler)
        {
            DispatchRequest(request, strategy, response => responseHandler(CollectionResponse<T>.ConvertFrom(response)));
        }

        public void DispatchRequest(Request request, ResourceNotFoundStrategy strategy, ResponseHandler responseHandler)
        {
            var handler = responseHandler;
            // The request is marked before the base dispatch so the not-found behaviour can see it
            // if no resource matches. The wrapped handler clears the mark when a response arrives.
            if (strategy == ResourceNotFoundStrategy.QueueUntilAvailable)
            {
                _perRequestResourceNotFoundBehaviour.QueueRequestIfNotHandled(request);
                handler = response =>
                {
                    _perRequestResourceNotFoundBehaviour.ProcessHandledRequest(request);
                    responseHandler(response);
                };
            }
            base.DispatchRequest(request, handler);
        }
    }
}
