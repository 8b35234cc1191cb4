/*
 * Builds the payout configuration endpoint from the environment's domain: for a domain D the path
 * is D/payouts/api/payoutConfig. Domain must form an absolute URI, or the Uri constructor throws.
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Payouts
{
    [ExportEx(typeof(IPayoutsUrl))]
    public class PayoutsUrl : IPayoutsUrl
    {
        private readonly ICryptoEnvironmentProvider _environmentProvider;

        public PayoutsUrl(ICryptoEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        public Uri Path
        {
            get { return new Uri(Domain + "/api/payoutConfig"); }
        }

        private string Domain
        {
            get { return _environmentProvider.Domain + "/payouts"; }
        }
    }
}
