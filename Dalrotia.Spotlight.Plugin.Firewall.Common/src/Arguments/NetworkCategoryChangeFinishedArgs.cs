/*
 * Payload of NetworkProfileChangeFinished, naming the network by Guid, as NetworkCategoryArgs
 * does.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class NetworkCategoryChangeFinishedArgs : DefaultArgs
    {
        public Guid NetworkId { get; set; }
    }
}
