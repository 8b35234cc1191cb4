/*
 * Describes one network by Guid, name, connection state and category; NetworkListArgs carries a
 * collection of these.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class Network
    {
        public Guid NetworkId { get; set; }
        public string Name { get; set; }
        public bool IsConnected { get; set; }
        public NetworkCategory Category { get; set; }
    }
}
