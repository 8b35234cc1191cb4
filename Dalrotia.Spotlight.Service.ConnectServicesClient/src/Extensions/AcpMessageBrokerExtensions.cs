using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions
{
    /// <summary>
    /// ACP message broker extensions
    /// </summary>
    public static class AcpMessageBrokerExtensions
    {
        /// <summary>
        /// Used by the overloads without a timeout; a request that gets no reply within five
        /// minutes resolves as a gateway timeout error.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Performs a request using the given message broker and returns a result containing either the response
        /// or an error response.
        /// </summary>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="request">The request</param>
        /// <returns>The result</returns>
        public static async Task<Result<Response, AcpErrorResponse>> RequestAsync(
            this IAcpMessageBroker messageBroker,
            Request request)
        {
            return await messageBroker.RequestAsync(request, DefaultTimeout);
        }

        /// <summary>
        /// Performs a request using the given message broker and returns a result containing either the response
        /// or an error response.
        /// </summary>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="request">The request</param>
        /// <param name="timeout">Max timeout for the request</param>
        /// <returns>The result</returns>
        public static async Task<Result<Response, AcpErrorResponse>> RequestAsync(
            this IAcpMessageBroker messageBroker,
            Request request,
            TimeSpan timeout)
        {
            // The handler and the timeout race to complete the same task; TrySetResult lets the
            // loser be ignored instead of throwing.
            var result = await SetResultWithTimeoutAsync<Response>(timeout, tcs =>
            {
                messageBroker.DispatchRequest(request, new ResponseHandler(response => tcs.TrySetResult(response)));
            });
            // A reply that arrived is still turned into an error when its status code is not a
            // success.
            return result.MatchSuccess(response => ValidateResult(response, response.StatusCode));
        }

        /// <summary>
        /// Performs a request using the given message broker and returns a result containing either the response
        /// or an error response. The response document is automatically deserialized.
        /// </summary>
        /// <typeparam name="T">The response payload type</typeparam>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="request">The request</param>
        /// <returns>The result</returns>
        public static async Task<Result<Response<T>, AcpErrorResponse>> RequestAsync<T>(
            this IAcpMessageBroker messageBroker,
            Request request)
        {
            return await messageBroker.RequestAsync<T>(request, DefaultTimeout);
        }

        /// <summary>
        /// Performs a request using the given message broker and returns a result containing either the response
        /// or an error response. The response document is automatically deserialized.
        /// </summary>
        /// <typeparam name="T">The response payload type</typeparam>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="request">The request</param>
        /// <param name="timeout">Max timeout for the request</param>
        /// <returns>The result</returns>
        public static async Task<Result<Response<T>, AcpErrorResponse>> RequestAsync<T>(
            this IAcpMessageBroker messageBroker,
            Request request,
            TimeSpan timeout)
        {
            var result = await SetResultWithTimeoutAsync<Response<T>>(timeout, tcs =>
            {
                messageBroker.DispatchRequest(request, new ResponseHandler<T>(response => tcs.TrySetResult(response)));
            });
            // Payload is null-checked so a response without a document is judged by its status
            // code alone.
            return result.MatchSuccess(response => ValidateResult(response, response.StatusCode, response.Payload?.Errors));
        }

        /// <summary>
        /// Performs a request using the given message broker and returns a result containing either the response
        /// or an error response. The response document is automatically deserialized.
        /// </summary>
        /// <typeparam name="T">The response payload type</typeparam>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="request">The request</param>
        /// <returns>The result</returns>
        public static async Task<Result<CollectionResponse<T>, AcpErrorResponse>> RequestCollectionAsync<T>(
            this IAcpMessageBroker messageBroker,
            Request request)
        {
            return await messageBroker.RequestCollectionAsync<T>(request, DefaultTimeout);
        }

        /// <summary>
        /// Performs a request using the given message broker and returns a result containing either the response
        /// or an error response. The response document is automatically deserialized.
        /// </summary>
        /// <typeparam name="T">The response payload type</typeparam>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="request">The request</param>
        /// <param name="timeout">Max timeout for the request</param>
        /// <returns>The result</returns>
        public static async Task<Result<CollectionResponse<T>, AcpErrorResponse>> RequestCollectionAsync<T>(
            this IAcpMessageBroker messageBroker,
            Request request,
            TimeSpan timeout)
        {
            var result = await SetResultWithTimeoutAsync<CollectionResponse<T>>(timeout, tcs =>
            {
                messageBroker.DispatchRequest(request,
                    new CollectionResponseHandler<T>(response => tcs.TrySetResult(response)));
            });
            // Errors listed in the payload turn the reply into an error even when the status code
            // is a success.
            return result.MatchSuccess(response => ValidateResult(response, response.StatusCode, response.Payload?.Errors));
        }

        /// <summary>
        /// Runs the dispatch and waits for either the handler's result or the timeout, whichever
        /// completes first.
        /// </summary>
        private static async Task<Result<T, AcpErrorResponse>> SetResultWithTimeoutAsync<T>(
            TimeSpan timeout,
            Action<TaskCompletionSource<Result<T, AcpErrorResponse>>> setResultAction)
            where T : Response
        {
            // Disposing the source when the await returns unregisters the timeout callback, so a
            // late timeout cannot fire afterwards.
            using (var cts = new CancellationTokenSource(timeout))
            {
                var tcs = new TaskCompletionSource<Result<T, AcpErrorResponse>>();

                // The timeout becomes a GatewayTimeout error result with no error list rather than
                // an exception or a cancelled task.
                cts.Token.Register(() => tcs.TrySetResult(Result<T, AcpErrorResponse>.Error(new AcpErrorResponse(HttpStatusCode.GatewayTimeout, null))));
                // The callback is registered before dispatching so a timeout shorter than the
                // dispatch itself is still reported.
                setResultAction(tcs);
                return await tcs.Task;
            }
        }

        private static Result<T, AcpErrorResponse> ValidateResult<T>(
            T response,
            HttpStatusCode statusCode,
            IReadOnlyCollection<Error> errors = null)
        {
            // An empty error list counts as no errors; only a non-empty one or a non-success
            // status yields an error.
            return !statusCode.IsSuccess() || errors != null && errors.Any()
                ? (Result<T, AcpErrorResponse>) new AcpErrorResponse(statusCode, errors)
                : response;
        }
    }
}
