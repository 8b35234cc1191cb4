/*
 * Supplies the pricing endpoint as a single read-only Uri.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Pricing
{
    public interface IPricingUrl
    {
        Uri Path { get; }
    }
}
