/*
 * Client for the wallet backend: creating wallets, reading balances and transaction history,
 * withdrawing, and estimating fees. Each method builds a URI from the wallet base URL, sends it
 * through the shared HTTP client and parses the JSON with Json.NET into the nested structs. The
 * list-returning methods then flatten those structs into public models. POST bodies are assembled
 * as JSON text by hand rather than serialized from objects. No method catches exceptions, so
 * network and parse failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Wallet
{
    [ExportEx(typeof(IWallet), IfAlreadyExported.Throw)]
    public class Wallet : IWallet
    {
        /// <summary>
        /// Balance response: wallet entries keyed by currency, each holding its address, balance
        /// and pending balance.
        /// </summary>
        public struct Wallets
        {
            [JsonProperty("selsarexGuid")] public string SelsarexGuid { get; set; }

            [JsonProperty("wallets")] public Dictionary<string, WalletEntry> WalletList { get; set; }
        }

        public struct WalletEntry
        {
            [JsonProperty("address")] public string Address { get; set; }

            [JsonProperty("balance")] public double Balance { get; set; }

            [JsonProperty("pendingBalance")] public double PendingBalance { get; set; }
        }

        private struct History
        {
            [JsonProperty("selsarexGuid")] public string SelsarexGuid { get; set; }

            [JsonProperty("transactionList")] public IEnumerable<Interfaces.Supplemental.Transaction> Transactions { get; set; }
        }

        private struct Fees
        {
            [JsonProperty("txFeeMap")] public Dictionary<string, double> CurrencyAmounts { get; set; }
        }

        private readonly IWalletUrl _url;
        private readonly Internal.IHttpClient _http;

        public Wallet(Internal.IHttpClient http, IWalletUrl url)
        {
            _http = http;
            _url = url;
        }
        /// <summary>
        /// The body is built by string interpolation; the currency is escaped as a JSON string,
        /// the guid goes into the JSON text as it is.
        /// </summary>
        public async Task<WalletAddress> CreateWalletAsync(SelsarexAccountId selsarexGuid, string currency)
        {
            // Example: guid g and currency C give {"selsarexGuid": "g", "currency": "C"}; the
            // doubled braces in the interpolated string produce the literal outer braces.
            return JsonConvert.DeserializeObject<WalletAddress>(await _http.PostAsync<string>(new Uri($"{_url.Url}/api/wallet"), $"{{\"selsarexGuid\": \"{selsarexGuid.Guid}\", \"currency\": {JsonConvert.ToString(currency)}}}"));
        }

        public async Task<IEnumerable<WalletInfo>> GetBalancesAsync(SelsarexAccountId selsarexGuid, IEnumerable<string> currencies = null)
        {
            var uri = new Uri($"{_url.Url}/api/balance/{selsarexGuid.Guid}");
            // Each currency is added through its own AddUrlParams call because one dictionary
            // cannot hold the repeated "currencyList[]" key; a null list adds no parameters.
            foreach (var currency in currencies ?? Enumerable.Empty<string>())
            {
                uri = HttpClientWrapper.AddUrlParams(uri, new Dictionary<string, string>
                {
                    {"currencyList[]", currency}
                });
            }

            var result = JsonConvert.DeserializeObject<Wallets>(await _http.GetAsync(uri));
            var wallets = new List<WalletInfo>();

            // A response without "wallets" leaves WalletList null, and this loop then throws
            // NullReferenceException to the caller.
            foreach (var entry in result.WalletList)
            {
                wallets.Add(new WalletInfo
                {
                    Wallet = new WalletAddress { Key = entry.Value.Address },
                    Currency = entry.Key,
                    Balance = entry.Value.Balance,
                    PendingBalance = entry.Value.PendingBalance
                });
            }

            return wallets;
        }

        /// <summary>
        /// The body is written field by field. JsonConvert.ToString quotes and escapes the currency
        /// and address, while the guid is placed between literal quotes.
        /// </summary>
        public async Task<WithdrawResult> WithdrawAsync(SelsarexAccountId selsarexGuid, string currency, WalletAddress wallet, double amount, double maxFee)
        {
            var bodyStr = $"{{\"selsarexGuid\":\"{selsarexGuid.Guid}\",";
            bodyStr += $"\"currency\":{JsonConvert.ToString(currency)},";
            bodyStr += $"\"address\":{JsonConvert.ToString(wallet.Key)},";
            // Invariant culture keeps the decimal separator a dot: 0.5 is written as 0.5, where a
            // culture such as German would give 0,5 and break the JSON number.
            bodyStr += $"\"amount\":{amount.ToString(CultureInfo.InvariantCulture)},";
            bodyStr += $"\"maxFee\":{maxFee.ToString(CultureInfo.InvariantCulture)}}}";
            return JsonConvert.DeserializeObject<WithdrawResult>(await _http.PostAsync<string>(new Uri($"{_url.Url}/api/withdraw"), bodyStr));
        }

        public async Task<IEnumerable<Interfaces.Supplemental.Transaction>> GetTransactionHistoryAsync(SelsarexAccountId selsarexGuid, IEnumerable<string> currencies = null)
        {
            var uri = new Uri($"{_url.Url}/api/txHistory/{selsarexGuid.Guid}");
            foreach (var currency in currencies ?? Enumerable.Empty<string>())
            {
                uri = HttpClientWrapper.AddUrlParams(uri, new Dictionary<string, string>
                {
                    {"currencyList[]", currency}
                });
            }

            var result = JsonConvert.DeserializeObject<History>(await _http.GetAsync(uri));
            // Returned as parsed; this is null when the response has no transactionList.
            return result.Transactions;
        }

        public async Task<IEnumerable<CurrencyAmount>> EstimateFeesAsync(IEnumerable<string> currencies = null)
        {
            // Fees come from {wallet base}/txFees, with the same repeated currencyList[]
            // parameters as the balance call.
            var uri = new Uri($"{_url.Url}/txFees");
            foreach (var currency in currencies ?? Enumerable.Empty<string>())
            {
                uri = HttpClientWrapper.AddUrlParams(uri, new Dictionary<string, string>
                {
                    {"currencyList[]", currency}
                });
            }

            var result = JsonConvert.DeserializeObject<Fees>(await _http.GetAsync(uri));
            var fees = new List<CurrencyAmount>();

            // Each currency key becomes one CurrencyAmount; as with balances, a missing txFeeMap
            // makes this loop throw.
            foreach (var entry in result.CurrencyAmounts)
            {
                fees.Add(new CurrencyAmount
                {
                    Currency = entry.Key,
                    Amount = entry.Value
                });
            }

            return fees;
        }
    }
}
