/*
 * Serializable payload type of the StateChanged event, carrying a single CryptoMiningState value.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments
{
    [Serializable]
    public class CryptoMinerStateChangedArgs : DefaultArgs
    {
        public CryptoMiningState State { get; set; }
    }
}
