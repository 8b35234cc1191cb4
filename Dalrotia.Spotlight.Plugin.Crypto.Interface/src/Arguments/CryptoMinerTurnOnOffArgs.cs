/*
 * Serializable argument to TurnOnOff, pairing an on/off switch with a TurnOffMode value.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;

namespace Dalrotia.Spotlight.Plugin.Crypto.Interface.Arguments
{
    [Serializable]
    public class CryptoMinerTurnOnOffArgs : DefaultArgs
    {
        public bool On { get; set; }

        /// <summary>
        /// Mode is a non-nullable enum, so it is Hour (0) whenever it is left unset.
        /// </summary>
        public TurnOffMode Mode { get; set; }
    }
}
