/*
 * Serializable request passed to GetStatus, naming the crypto and money currencies the status
 * should use.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments
{
    [Serializable]
    public class CryptoGetStatusArgs : DefaultArgs
    {
        public string CryptoCurrency { get; set; }
        public string MoneyCurrency { get; set; }
    }
}
