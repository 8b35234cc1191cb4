/*
 * Fetches a payment URL from the backend through the ACP message broker and turns its
 * callback-based reply into a task. GetUrlAsync builds a GET request to /v2/payment-urls with the
 * given parameters, dispatches it, and lets HandleResponse complete a TaskCompletionSource. A
 * failed status, or a response with no usable first resource, completes with None rather than
 * throwing. Every completion uses TrySet, so whichever comes first, cancellation or the response,
 * decides the outcome and the later one is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IPaymentUrlRetriever))]
    internal sealed class PaymentUrlRetriever : IPaymentUrlRetriever
    {
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly IPaymentUrlConverter _converter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<PaymentUrlProvider>();

        public PaymentUrlRetriever(IAcpMessageBroker acpMessageBroker, IPaymentUrlConverter converter)
        {
            _acpMessageBroker = acpMessageBroker;
            _converter = converter;
        }

        /// <summary>
        ///     Gets the payment url for the given url parameters.
        /// </summary>
        /// <returns>The payment url, if the backend returned one.</returns>
        public Task<Dalrotia.Functional.Maybe<Uri>> GetUrlAsync(IEnumerable<IUrlParam> urlParams,
                                                        CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<Functional.Maybe<Uri>>();

            // If the token is canceled before the broker replies, the task ends as canceled and
            // the later TrySetResult in HandleResponse has no effect.
            cancellationToken.Register(() => tcs.TrySetCanceled());

            var request = CreateRequest(urlParams);

            _logger.Information("Requesting payment url, request: {Request}", request);

            _acpMessageBroker.DispatchRequest<PaymentUrl>(request, response => HandleResponse(response, tcs));

            return tcs.Task;
        }

        private static Request CreateRequest(IEnumerable<IUrlParam> urlParams)
        {
            var requestUrl = "/v2/payment-urls";

            // Parameters are joined with '&' using each one's ToString. For example, app=x and
            // source=spotlight give /v2/payment-urls?app=x&source=spotlight. With no parameters
            // the '?' is left out.
            var paramList = string.Join("&", urlParams.Select(p => p.ToString()));
            if (!string.IsNullOrEmpty(paramList))
            {
                requestUrl += "?" + paramList;
            }

            return Request.Create("GET", "backend", requestUrl);
        }

        private void HandleResponse(CollectionResponse<PaymentUrl> response,
                                    TaskCompletionSource<Functional.Maybe<Uri>> tcs)
        {
            if (!response.StatusCode.IsSuccess())
            {
                _logger.Error(
                    "Getting payment url failed with status code {StatusCode}.\r\n{Response}",
                    response.StatusCode, response);
                tcs.TrySetResult(Dalrotia.Functional.Maybe<System.Uri>.None);
                return;
            }

            // If the data list is empty, SelectFirstResource returns None and the remaining steps
            // are skipped, so the result is None and the error branch below logs the response.
            var uri = Dalrotia.Functional.Maybe.Some(response)
                .Select(resp => resp.Payload)
                .Select(payload => payload.Data)
                .Select(SelectFirstResource)
                .Select(resource => resource.Attributes)
                .Select(_converter.Convert);

            uri.Match(
                some => _logger.Information("Successfully fetched payment url: {Url}", some),
                () => _logger.Error(
                    "Failed to fetch payment url. Received response:\r\n{Response}",
                    response));

            tcs.TrySetResult(uri);
        }

        private Dalrotia.Functional.Maybe<Resource<PaymentUrl>> SelectFirstResource(List<Resource<PaymentUrl>> data)
        {
            if (data.Count > 1)
            {
                _logger.Warning("{Count} different payment urls are returned by backend", data.Count);
            }

            // Only the first resource is used. Any extra ones are reported in the warning above
            // and otherwise ignored.
            return data.Count >= 1 ? data[0] : Dalrotia.Functional.Maybe<Resource<PaymentUrl>>.None;
        }
    }
}
