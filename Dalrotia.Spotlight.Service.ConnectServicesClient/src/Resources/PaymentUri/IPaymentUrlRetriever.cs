/*
 * Retrieves a payment address asynchronously from a sequence of URL parameters and accepts a
 * cancellation token; the result may be absent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    internal interface IPaymentUrlRetriever
    {
        Task<Maybe<Uri>> GetUrlAsync(IEnumerable<IUrlParam> urlParams, CancellationToken cancellationToken);
    }
}
