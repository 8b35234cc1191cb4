/*
 * One wallet's address and currency, with its settled and pending balances.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct WalletInfo
    {
        public WalletAddress Wallet { get; set; }
        public string Currency { get; set; }
        public double Balance { get; set; }
        public double PendingBalance { get; set; }
    }
}
