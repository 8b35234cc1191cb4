/*
 * Chooses, request by request, between answering "not found" and queuing an unhandled request.
 * Callers mark a request beforehand with QueueRequestIfNotHandled. When the broker reports a
 * request unhandled, a marked one goes to the queuing behaviour and is unmarked, and any other
 * gets the not-found answer. Registration events and the listing of unprocessed requests reach
 * both behaviours.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    public class PerRequestResourceNotFoundBehaviour : IResourceNotFoundBehaviour
    {
        private readonly IResourceNotFoundBehaviour _respondNotFoundBehaviour;
        private readonly IResourceNotFoundBehaviour _queueUnhandledRequestsBehaviour;

        /// <summary>
        /// Requests marked for queuing, matched through List.Contains and Remove and thus by the
        /// request's equality. Every read and write happens under the lock.
        /// </summary>
        private readonly List<Request> _requestsToQueue = new List<Request>();
        private readonly object _requestsToQueueLock = new object();

        public PerRequestResourceNotFoundBehaviour(IAcpMessageBroker acpMessageBroker)
        {
            _respondNotFoundBehaviour = new RespondNotFoundBehavior();
            _queueUnhandledRequestsBehaviour = new QueueUnhandledRequestsBehaviour(acpMessageBroker);
        }

        public List<RequestCallInfo> GetUnprocessedRequests()
        {
            // Union also drops entries that both lists share by equality.
            return _queueUnhandledRequestsBehaviour.GetUnprocessedRequests()
                .Union(_respondNotFoundBehaviour.GetUnprocessedRequests())
                .ToList();
        }

        public void OnResourceRegistered(ResourceLocation resourceLocation, RequestHandler requestHandler)
        {
            _queueUnhandledRequestsBehaviour.OnResourceRegistered(resourceLocation, requestHandler);
            _respondNotFoundBehaviour.OnResourceRegistered(resourceLocation, requestHandler);
        }

        public void ProcessUnhandledRequest(RequestCallInfo requestCallInfo)
        {
            if (ShouldQueueRequest(requestCallInfo.Request))
            {
                _queueUnhandledRequestsBehaviour.ProcessUnhandledRequest(requestCallInfo);
                // Unmarked after the hand-off, so a later ProcessHandledRequest for it finds
                // nothing to remove.
                RemoveRequestFromQueue(requestCallInfo.Request);
                return;
            }
            _respondNotFoundBehaviour.ProcessUnhandledRequest(requestCallInfo);
        }

        public void QueueRequestIfNotHandled(Request request)
        {
            lock (_requestsToQueueLock)
            {
                // A request added twice stays marked until removed twice, since Remove takes out
                // one occurrence.
                _requestsToQueue.Add(request);
            }
        }

        public void ProcessHandledRequest(Request request)
        {
            RemoveRequestFromQueue(request);
        }

        private void RemoveRequestFromQueue(Request request)
        {
            lock (_requestsToQueueLock)
            {
                _requestsToQueue.Remove(request);
            }
        }

        private bool ShouldQueueRequest(Request request)
        {
            lock (_requestsToQueueLock)
            {
                return _requestsToQueue.Contains(request);
            }
        }
    }
}
