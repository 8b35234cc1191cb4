// Replaces IResourceNotFoundBehaviour, RequestCallInfo, RespondNotFoundBehavior and QueueUnhandledRequestsBehaviour of the maker's Dalrotia.Acp library.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;

namespace Dalrotia.Acp
{
    /// <summary>What the broker does with a request that no registered resource serves.</summary>
    public interface IResourceNotFoundBehaviour
    {
        /// <summary>Requests held back and not answered yet.</summary>
        List<RequestCallInfo> GetUnprocessedRequests();

        void OnResourceRegistered(ResourceLocation resourceLocation, RequestHandler requestHandler);

        void ProcessUnhandledRequest(RequestCallInfo requestCallInfo);
    }

    /// <summary>A dispatched request together with the handler waiting for its response.</summary>
    public class RequestCallInfo
    {
        public RequestCallInfo(Request request, ResponseHandler responseHandler)
        {
            Request = request;
            ResponseHandler = responseHandler;
        }

        public Request Request { get; }

        public ResponseHandler ResponseHandler { get; }

        public override bool Equals(object obj) => obj is RequestCallInfo other && Equals(Request, other.Request) && Equals(ResponseHandler, other.ResponseHandler);

        public override int GetHashCode() => Request?.GetHashCode() ?? 0;
    }

    /// <summary>Answers an unserved request at once with 404 and a JSON:API error.</summary>
    public class RespondNotFoundBehavior : IResourceNotFoundBehaviour
    {
        public List<RequestCallInfo> GetUnprocessedRequests() => new List<RequestCallInfo>();

        public void OnResourceRegistered(ResourceLocation resourceLocation, RequestHandler requestHandler)
        {
        }

        public void ProcessUnhandledRequest(RequestCallInfo requestCallInfo)
        {
            var request = requestCallInfo.Request;
            var document = new SingleResourceDocument<object>
            {
                Errors = new List<Error>
                {
                    new Error
                    {
                        Status = ((int)HttpStatusCode.NotFound).ToString(),
                        Title = "Resource not found",
                        Detail = $"No resource is registered for {request.Host}:{request.Path}"
                    }
                }
            };
            requestCallInfo.ResponseHandler?.Invoke(Response.Create(request.Id, HttpStatusCode.NotFound, document));
        }
    }

    /// <summary>Holds unserved requests and dispatches them again once a resource that serves them is registered.</summary>
    public class QueueUnhandledRequestsBehaviour : IResourceNotFoundBehaviour
    {
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly List<RequestCallInfo> _queue = new List<RequestCallInfo>();
        private readonly object _lock = new object();

        public QueueUnhandledRequestsBehaviour(IAcpMessageBroker acpMessageBroker)
        {
            _acpMessageBroker = acpMessageBroker;
        }

        public List<RequestCallInfo> GetUnprocessedRequests()
        {
            lock (_lock)
            {
                return _queue.ToList();
            }
        }

        public void OnResourceRegistered(ResourceLocation resourceLocation, RequestHandler requestHandler)
        {
            List<RequestCallInfo> served;
            lock (_lock)
            {
                served = _queue.Where(call => resourceLocation.CheckMatch(new ResourceLocation(call.Request.Host, call.Request.Path))).ToList();
                served.ForEach(call => _queue.Remove(call));
            }

            // In arrival order, through the broker, so each request goes to the best resource now registered.
            foreach (var call in served)
            {
                _acpMessageBroker.DispatchRequest(call.Request, call.ResponseHandler);
            }
        }

        public void ProcessUnhandledRequest(RequestCallInfo requestCallInfo)
        {
            lock (_lock)
            {
                _queue.Add(requestCallInfo);
            }
        }
    }
}
