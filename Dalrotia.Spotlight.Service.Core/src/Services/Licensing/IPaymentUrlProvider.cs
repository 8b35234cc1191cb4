/*
 * Declares asynchronous payment URL lookup from optional license details and JSON parameters. The
 * call is cancellable through a token, and its Uri result may be absent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Functional;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
    public interface IPaymentUrlProvider
    {
        Task<Maybe<Uri>> GetUrlAsync(
            Maybe<PaymentLicenseDetails> license, JObject parameters, CancellationToken cancellationToken);
    }
}
