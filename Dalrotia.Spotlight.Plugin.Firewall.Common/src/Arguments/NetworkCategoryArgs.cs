/*
 * Input to SetNetworkCategory: the Guid of the network to change and the category to assign it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class NetworkCategoryArgs : DefaultArgs
    {
        public Guid NetworkId { get; set; }
        public NetworkCategory Category { get; set; }
    }
}
