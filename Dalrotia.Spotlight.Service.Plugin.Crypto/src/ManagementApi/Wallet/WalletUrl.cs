/*
 * Supplies the wallet service base, {domain}/wallet, which Wallet extends with paths such as
 * /api/wallet and /api/balance/{guid}.
 */
using System;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Wallet
{
    [ExportEx(typeof(IWalletUrl), IfAlreadyExported.Throw)]
    public class WalletUrl : IWalletUrl
    {
        private readonly ICryptoEnvironmentProvider _environmentProvider;

        public WalletUrl(ICryptoEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        /// <summary>
        /// The domain is read from the environment provider each time Url is used, so each call
        /// builds a fresh Uri.
        /// </summary>
        public Uri Url => new Uri(Domain);

        private string Domain => $"{_environmentProvider.Domain}/wallet";
    }
}
