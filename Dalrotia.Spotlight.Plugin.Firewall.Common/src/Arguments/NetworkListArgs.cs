/*
 * Payload of NetworkListReady; Networks stays null unless assigned, as for any reference-type
 * auto-property.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class NetworkListArgs : DefaultArgs
    {
        public IReadOnlyCollection<Network> Networks { get; set; }
    }
}
