/*
 * Supplies the pricing endpoint, {domain}/pricing/api/price, reading the domain from the
 * environment provider each time Path is used.
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Pricing
{
    [ExportEx(typeof(IPricingUrl), IfAlreadyExported.Throw)]
    public class PricingUrl : IPricingUrl
    {
        private readonly ICryptoEnvironmentProvider _environmentProvider;

        public PricingUrl(ICryptoEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        /// <summary>
        /// new Uri throws UriFormatException if the environment domain does not form an absolute
        /// URI.
        /// </summary>
        public Uri Path => new Uri(Domain + "/api/price");

        private string Domain => $"{_environmentProvider.Domain}/pricing";
    }
}
