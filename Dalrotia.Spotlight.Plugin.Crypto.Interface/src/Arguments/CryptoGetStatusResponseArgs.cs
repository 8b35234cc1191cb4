/*
 * Serializable payload type of the StatusResponse event, bundling the miner's state with its
 * balance, exchange rate and GPU hash figures in one object.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments
{
    [Serializable]
    public class CryptoGetStatusResponseArgs : DefaultArgs
    {

        /// <summary>
        /// Uses the same CryptoMiningState values as the StateChanged event's payload.
        /// </summary>
        public CryptoMiningState State { get; set; }
        public double Balance { get; set; }
        public double ExchangeRate { get; set; }
        public string GpuName { get; set; }
        public double HashRate { get; set; }
        public double HashValue { get; set; }
        public bool IsRemoving { get; set; }

    }
}
