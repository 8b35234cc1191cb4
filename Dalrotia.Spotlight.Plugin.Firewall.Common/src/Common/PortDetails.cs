/*
 * Immutable record of one port: its number, protocol type and optional TCP flags; a null PortFlags
 * differs from a flags value of 0.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public class PortDetails
    {
        public PortDetails(int portNumber, PortType portType, PortFlags? portFlags)
        {
            PortNumber = portNumber;
            PortType = portType;
            PortFlags = portFlags;
        }

        public int PortNumber { get; }

        public PortType PortType { get; }

        public PortFlags? PortFlags { get; }
    }
}
