/*
 * Deserializes the JSON details of an intruder protection rule into IpRuleDetails, and turns any
 * failure into a logged error and a null result.
 */
using System;
using Dalrotia.Common.Utils.Serialization;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.IpRuleDetails;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Extensions;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    [ExportEx(typeof(IIpRuleDetailsParser))]
    internal class IpRuleDetailsParser : IIpRuleDetailsParser
    {
        private readonly IJsonConverter _jsonConverter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IpRuleDetailsParser>(Component.Service);

        public IpRuleDetailsParser(IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        public IpRuleDetails Parse(string ruleId, string details)
        {
            try
            {
                // Any exception here or below, such as malformed or null JSON, is caught and
                // logged with the rule id, and null is returned, so callers must check for null.
                var firewallRuleDetails = _jsonConverter.Deserialize<IpRuleDetailsData>(details);
                // The id comes from the caller, not the JSON; IncidentType is a plain numeric
                // cast, which lets values outside the enum through unchecked, and the port list is
                // converted by ToPortDetails.
                return new IpRuleDetails(ruleId, firewallRuleDetails.RemoteAddress, firewallRuleDetails.Time,
                    (IncidentType)firewallRuleDetails.IncidentType, firewallRuleDetails.NetworkId, firewallRuleDetails.NetworkName,
                    firewallRuleDetails.Ports.ToPortDetails());
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to deserialize rule details for intruder protection rule ID: {RuleId}", ruleId);
                return null;
            }
        }
    }
}
