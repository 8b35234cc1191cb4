/*
 * Wallet balance pair: the settled balance and the balance still pending.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public class BalanceInfo
    {
        public double Balance { get; set; }
        public double PendingBalance { get; set; }
    }
}
