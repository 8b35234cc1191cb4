/*
 * Puts a per-host delay in front of the inner invoker. The first error status (400 or above,
 * except 404) from a host creates a delay awaiter for that host. Later requests to that host wait
 * on the awaiter before they are sent. A success status from that host removes the awaiter and
 * resets it. An exception from the inner send leaves the awaiter state unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp.Extensions;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    internal class FailsafeHttpMessageInvoker : IHttpMessageInvoker
    {
        /// <summary>
        /// Host names are matched case-insensitively, so "API.example" and "api.example" share one
        /// awaiter.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDelayAwaiter> _awaiters = new ConcurrentDictionary<string, IDelayAwaiter>(StringComparer.CurrentCultureIgnoreCase);
        private readonly IHttpMessageInvoker _invoker;
        private readonly IWebRequestDelayFactory _delayAwaiterFactory;

        public FailsafeHttpMessageInvoker(IHttpMessageInvoker invoker, IWebRequestDelayFactory delayAwaiterFactory)
        {
            _invoker = invoker;
            _delayAwaiterFactory = delayAwaiterFactory;
        }

        public async Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request, CancellationToken cancellationToken)
        {
            var requestHost = request.RequestUri.Host;
            // The awaiter found here, or null, is passed to UpdateAwaiter, so the update depends
            // on whether the host was already delayed before this send.
            if (_awaiters.TryGetValue(requestHost, out IDelayAwaiter awaiter))
                await awaiter.DelayAsync();

            var result = await _invoker.SendAsync(request, cancellationToken);

            UpdateAwaiter(requestHost, result.StatusCode, awaiter);
            return result;
        }

        private void UpdateAwaiter(string host, HttpStatusCode statusCode, IDelayAwaiter awaiter)
        {
            // A 404 neither creates nor clears a delay.
            if (statusCode == HttpStatusCode.NotFound)
                return;

            // GetOrAdd means concurrent failures that all saw no awaiter end up sharing a single
            // instance. An error on a host that already has an awaiter changes nothing here.
            if ((int)statusCode >= 400 && awaiter == null)
            {
                _awaiters.GetOrAdd(host, _ => _delayAwaiterFactory.CreateAwaiter());
                return;
            }

            if (!statusCode.IsSuccess() || awaiter == null) 
                return;

            // TryRemove replaces the local variable with the instance actually removed, which is
            // null if another request removed it first.
            _awaiters.TryRemove(host, out awaiter);
            awaiter?.Reset();
        }
    }
}
