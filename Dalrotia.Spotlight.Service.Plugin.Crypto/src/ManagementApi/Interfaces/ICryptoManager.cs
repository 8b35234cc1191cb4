/*
 * Top-level contract over the management service: registration and support checks, device
 * registration, rig stats, wallet balance, exchange rates and the payout configuration for a
 * currency, plus authentication state.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface ICryptoManager
    {
        Task<bool> IsRegisteredAsync();
        Task<RigStats> GetCurrentRigStatsAsync();
        Task<bool> IsSupportedAsync();
        Task<RigInfo> RegisterDeviceAsync(string rigName, bool forceRegistration);
        Task<BalanceInfo> GetWalletBalanceAsync(string cryptoCurrency);
        Task<double> GetExchangeRateAsync(string cryptoCurrency, string moneyCurrency);
        Task<CurrencyConfigEntry> GetPayoutConfig(string cryptoCurrency);
        bool IsAuthenticated { get; }
    }
}
