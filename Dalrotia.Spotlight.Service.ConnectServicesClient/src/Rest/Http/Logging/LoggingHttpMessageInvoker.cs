/*
 * Logs each request and its response in serialized form around another invoker, tagging both lines
 * with one sequential id so they can be paired. If the inner invoker throws, the failure is logged
 * as a warning under the same id and rethrown, and no response line is written.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Rest.Serialization;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Logging
{
    public class LoggingHttpMessageInvoker : IHttpMessageInvoker
    {
        private readonly IHttpMessageInvoker _invoker;
        private readonly IHttpRequestSerializer _requestSerializer;
        private readonly IHttpResponseSerializer _responseSerializer;
        private readonly ILogger _logger;

        /// <summary>
        /// Holds the next id to hand out, starting at 0, and is shared by all concurrent sends.
        /// </summary>
        private ulong _lastRequestId = 0;
        private readonly object _idLock = new object();

        public LoggingHttpMessageInvoker(IHttpMessageInvoker invoker, IHttpRequestSerializer requestSerializer, IHttpResponseSerializer responseSerializer)
            : this(invoker, requestSerializer, responseSerializer, LoggerFactory.GetLogger<RestClient>(Component.RestClient))
        {
        }

        public LoggingHttpMessageInvoker(IHttpMessageInvoker invoker, IHttpRequestSerializer requestSerializer, IHttpResponseSerializer responseSerializer, ILogger logger)
        {
            _invoker = invoker;
            _requestSerializer = requestSerializer;
            _responseSerializer = responseSerializer;
            _logger = logger;
        }

        public async Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request, CancellationToken cancellationToken)
        {
            var logId = GetNextLogId();
            var serializedRequest = await _requestSerializer.SerializeAsync(request);
            _logger.Information("Sending ({LogId}): {SerializedRequest}", logId, serializedRequest);

            var response = await TrySendAsync(request, cancellationToken, logId);

            var serializedResponse = await _responseSerializer.SerializeAsync(response);
            _logger.Information("Received ({LogId}): {SerializedResponse}", logId, serializedResponse);
            return response;
        }

        private async Task<IHttpResponseMessage> TrySendAsync(IHttpRequestMessage request, CancellationToken cancellationToken, ulong logId)
        {
            try
            {
                return await _invoker.SendAsync(request, cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Request failed ({LogId})", logId);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        private ulong GetNextLogId()
        {
            // The lock makes the read and the increment one step, so concurrent sends never get
            // the same id.
            lock (_idLock)
            {
                var result = _lastRequestId;
                // The counter wraps to 0 after ulong.MaxValue instead of overflowing. For example,
                // when the stored value is 5, this call returns 5 and stores 6.
                _lastRequestId = _lastRequestId == ulong.MaxValue ? 0 : _lastRequestId + 1;
                return result;
            }
        }
    }
}
