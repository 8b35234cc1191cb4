/*
 * Declares wallet operations for a SelsarexAccountId: creating a wallet address for a currency,
 * reading balances and transaction history, withdrawing, and estimating fees. Several methods take
 * an optional currency list that defaults to null.
 */
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces
{
    public interface IWallet
    {
        Task<WalletAddress> CreateWalletAsync(SelsarexAccountId selsarexGuid, string currency);
        Task<IEnumerable<WalletInfo>> GetBalancesAsync(SelsarexAccountId selsarexGuid, IEnumerable<string> currencies = null);
        /// <summary>
        /// The outcome comes back as a WithdrawResult value. The amount and the fee ceiling are
        /// both passed as double.
        /// </summary>
        Task<WithdrawResult> WithdrawAsync(SelsarexAccountId selsarexGuid, string currency, WalletAddress wallet, double amount, double maxFee);
        Task<IEnumerable<Transaction>> GetTransactionHistoryAsync(SelsarexAccountId selsarexGuid, IEnumerable<string> currencies = null);
        Task<IEnumerable<CurrencyAmount>> EstimateFeesAsync(IEnumerable<string> currencies = null);
    }
}
