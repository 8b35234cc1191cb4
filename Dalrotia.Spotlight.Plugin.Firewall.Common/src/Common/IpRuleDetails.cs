/*
 * Immutable detail record for an IP rule: it has the fields IpRule has, plus incident type,
 * network identity and scanned ports.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public class IpRuleDetails
    {
        public IpRuleDetails(string id, string ipAddress, DateTime lastModified, IncidentType incidentType, string networkId, string networkName, List<PortDetails> scannedPorts)
        {
            Id = id;
            IpAddress = ipAddress;
            LastModified = lastModified;
            IncidentType = incidentType;
            NetworkId = networkId;
            NetworkName = networkName;
            // The list reference is stored as given, so later changes the caller makes to it show
            // through ScannedPorts.
            ScannedPorts = scannedPorts;
        }

        public string Id { get; }

        public string IpAddress { get; }

        public DateTime LastModified { get; }

        public IncidentType IncidentType { get; }

        /// <summary>
        /// NetworkId is a string here, whereas Network and NetworkCategoryArgs use Guid.
        /// </summary>
        public string NetworkId { get; }

        public string NetworkName { get; }

        public List<PortDetails> ScannedPorts { get; }
    }
}
