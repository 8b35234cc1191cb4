/*
 * Fetches payout configuration asynchronously, optionally for one currency, as a Maybe result.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Payouts;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface IPayouts
    {
        Task<Maybe<PayoutConfig>> GetPayoutConfigAsync(string currency = null);
    }
}
