/*
 * Builds a read-only collection of URL parameters from a license that may be absent and a JSON
 * object.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.PaymentUri
{
    public interface IUrlParamCollectionFactory
    {
        IReadOnlyCollection<IUrlParam> Create(Maybe<PaymentLicenseDetails> license, JObject json);
    }
}
