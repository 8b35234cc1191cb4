/*
 * Sends REST calls and returns either the converted response or a RestError, instead of throwing.
 * The request factory builds the message, the invoker pipeline sends it, and the response
 * converter turns a successful send into the result type. Exceptions are turned into errors in two
 * places: SendInternalAsync catches send failures, and the outer catch handles failures while
 * building the request or converting the response. Only the outer catch logs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    [ExportEx(typeof(IRestClient), IfAlreadyExported.AppendNotKeyed)]
    public class RestClient : IRestClient
    {
        private readonly IHttpMessageInvoker _invoker;
        private readonly IHttpRequestMessageFactory _requestFactory;
        private readonly IRestResponseConverter _responseConverter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<RestClient>();

        public RestClient(IHttpMessageInvoker invoker, IHttpRequestMessageFactory requestFactory, IRestResponseConverter responseConverter)
        {
            _invoker = invoker;
            _requestFactory = requestFactory;
            _responseConverter = responseConverter;
        }

        /// <summary>
        /// Used for requests without a body. Passing a null string makes the factory create no
        /// content.
        /// </summary>
        public async Task<Result<TResponse, RestError>> SendAsync<TResponse>(HttpMethod method, Uri uri, AuthenticationHeaderValue authHeader = null)
        {
            const string errorMessage = "Failed to send request";
            try
            {
                var request = _requestFactory.Create(method, uri, (string)null, authHeader);
                var response = await SendInternalAsync(request);
                // The converter runs only when the send produced a response. A send error is
                // returned unchanged.
                return await response.MatchSuccess(responseMessage => _responseConverter.ConvertAsync<TResponse>(responseMessage));
            }
            catch (Exception e)
            {
                _logger.Error(e, errorMessage);
                return ToRestError(e);
            }
        }

        public async Task<Result<TResponse, RestError>> SendAsync<TRequest, TResponse>(HttpMethod method, Uri uri, TRequest request, AuthenticationHeaderValue authHeader = null)
        {
            const string errorMessage = "Failed to send request";
            try
            {
                var req = _requestFactory.Create(method, uri, request, authHeader);
                var response = await SendInternalAsync(req);
                return await response.MatchSuccess(responseMessage => _responseConverter.ConvertAsync<TResponse>(responseMessage));
            }
            catch (Exception e)
            {
                _logger.Error(e, errorMessage);
                return ToRestError(e);
            }
        }

        private async Task<Result<IHttpResponseMessage, RestError>> SendInternalAsync(IHttpRequestMessage request)
        {
            try
            {
                return Result<IHttpResponseMessage, RestError>.Success(await _invoker.SendAsync(request, CancellationToken.None));
            }
            catch (Exception e)
            {
                return ToRestError(e);
            }
        }

        private RestError ToRestError(Exception exception)
        {
            // Joins the messages yielded for the exception with " -> " to form the error text.
            var exceptionMessages = string.Join(" -> ", exception.EnumerateMessagesRecursively());
            // An exception that is not an HttpRequestException becomes null here, and
            // IsConnectionFailure treats null as false.
            if (IsConnectionFailure(exception as HttpRequestException))
                return new ConnectionFailedError(exceptionMessages);

            return new RestError(exceptionMessages);
        }

        /// <summary>
        /// These WebException statuses are reported as ConnectionFailedError.
        /// </summary>
        private static readonly WebExceptionStatus[] FilteredWebExceptionStatuses =
        {
          WebExceptionStatus.ConnectFailure, WebExceptionStatus.ConnectionClosed, WebExceptionStatus.NameResolutionFailure,
          WebExceptionStatus.Timeout, WebExceptionStatus.SendFailure, WebExceptionStatus.ReceiveFailure
        };

        private bool IsConnectionFailure(HttpRequestException ex)
        {
            if (ex == null)
                return false;

            // Only an HttpRequestException whose direct inner exception is a WebException can
            // count. For example, ConnectFailure gives ConnectionFailedError, while ProtocolError
            // gives a plain RestError.
            if (!(ex.InnerException is WebException webException))
                return false;

            // Every WebException status is logged at debug level, including statuses that are not
            // in the list.
            _logger.Debug("WebException thrown while sending request. Status = {Status}", webException.Status);
            return FilteredWebExceptionStatuses.Contains(webException.Status);
        }
    }
}
