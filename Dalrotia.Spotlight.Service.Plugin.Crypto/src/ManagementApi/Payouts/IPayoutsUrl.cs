/*
 * Supplies the payouts endpoint as a single read-only Uri.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Payouts
{
    public interface IPayoutsUrl
    {
        Uri Path { get; }
    }
}
