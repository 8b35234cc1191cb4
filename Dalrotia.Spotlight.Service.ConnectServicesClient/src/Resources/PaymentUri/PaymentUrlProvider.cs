/*
 * Builds the payment URL in two steps. The optional license details and the JSON parameters are
 * turned into a collection of URL parameters. That collection and the cancellation token go to the
 * retriever, whose Maybe result is returned unchanged, so None from the retriever reaches the
 * caller as None.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Core.Services.Licensing;
using DryIocAttributes;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    [ExportEx(typeof(IPaymentUrlProvider))]
    internal sealed class PaymentUrlProvider : IPaymentUrlProvider
    {
        private readonly IUrlParamCollectionFactory _urlParamCollectionFactory;
        private readonly IPaymentUrlRetriever _paymentUrlRetriever;

        public PaymentUrlProvider(IUrlParamCollectionFactory urlParamCollectionFactory,
            IPaymentUrlRetriever paymentUrlRetriever)
        {
            _urlParamCollectionFactory = urlParamCollectionFactory;
            _paymentUrlRetriever = paymentUrlRetriever;
        }

        public async Task<Maybe<Uri>> GetUrlAsync(Maybe<PaymentLicenseDetails> license,
            JObject parameters,
            CancellationToken cancellationToken)
        {
            // Because this runs inside an async method, an exception thrown by the factory faults
            // the returned task instead of escaping the call directly.
            IReadOnlyCollection<IUrlParam> urlParams = _urlParamCollectionFactory.Create(license, parameters);
            return await _paymentUrlRetriever.GetUrlAsync(urlParams, cancellationToken);
        }
    }
}
