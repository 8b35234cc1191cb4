/*
 * Supplies the wallet endpoint as a single read-only Uri.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Wallet
{
    public interface IWalletUrl
    {
        Uri Url { get; }
    }
}
