/*
 * Builds RuleDetails for an app rule from its JSON details, including a signature state and signer
 * name taken from a second JSON document nested inside the first.
 */
using System;
using System.Linq;
using Dalrotia.Common.Utils.Serialization;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    [ExportEx(typeof(IRuleDetailsParser))]
    internal class RuleDetailsParser : IRuleDetailsParser
    {
        private readonly IJsonConverter _jsonConverter;
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<RuleDetailsParser>(Component.Service);

        public RuleDetailsParser(IJsonConverter jsonConverter, IClock clock)
        {
            _jsonConverter = jsonConverter;
            _clock = clock;
        }

        public RuleDetails Parse(string ruleId, string details)
        {
            try
            {
                // A missing File or Network section makes the constructor arguments below throw
                // NullReferenceException, which the catch turns into a logged null result, just
                // like a deserialization error.
                var firewallRuleDetails = _jsonConverter.Deserialize<RuleDetailsData>(details);
                var digitalSignaturesData = GetSignatureData(firewallRuleDetails);

                return new RuleDetails(
                    firewallRuleDetails.EventTime,
                    firewallRuleDetails.File.AppName,
                    firewallRuleDetails.File.AppProductName,
                    firewallRuleDetails.File.AppCompany,
                    firewallRuleDetails.File.AppVersion,
                    firewallRuleDetails.File.AppProductVersion,
                    firewallRuleDetails.File.AppPath,
                    firewallRuleDetails.File.LastModified,
                    digitalSignaturesData.SignatureState,
                    digitalSignaturesData.SignerName,
                    firewallRuleDetails.File.AppCmdLine,
                    firewallRuleDetails.File.ProcessParentPath,
                    firewallRuleDetails.Network.ResolvedDomain,
                    firewallRuleDetails.Network.RemotePort);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to deserialize rule details for rule ID: {RuleId}", ruleId);
                return null;
            }
        }

        /// <summary>
        /// Returns Unknown with no signer when there is no signatures text, otherwise Signed or
        /// Unsigned depending on whether any signature's whole certificate chain is still valid.
        /// </summary>
        private (SignatureState SignatureState, string SignerName) GetSignatureData(RuleDetailsData data)
        {
            if (data.DigitalSignatures?.Signatures == null)
                return (SignatureState.Unknown, null);

            // The signatures are stored as a JSON string inside the details, so they need a
            // separate deserialization.
            var signatures = _jsonConverter.Deserialize<SignaturesData>(data.DigitalSignatures.Signatures);
            // A signature counts as valid when every chain entry has a parseable ValidUntil later
            // than now; All is true on an empty chain, so a signature with no entries also counts
            // as valid.
            var validSignature = signatures.Signatures.FirstOrDefault(signature => signature.CertificateChain.All(entry =>
            DateTime.TryParse(entry.ValidUntil, out var certificateExpiration) &&
             certificateExpiration > _clock.Now
            ));
            var signatureState = validSignature == null ? SignatureState.Unsigned : SignatureState.Signed;
            // The valid signature's chain is searched first, then every chain in order, and the
            // first non-empty Subject is passed to GetCommonName; for example, with signature A
            // expired and B valid, B's subjects are tried before A's.
            var signerName = (validSignature?.CertificateChain ?? Enumerable.Empty<CertificateData>())
                             .Concat(signatures.Signatures.SelectMany(signature => signature.CertificateChain))
                             .Select(entry => entry.Subject)
                             .FirstOrDefault(subject => !string.IsNullOrEmpty(subject))
                             .GetCommonName();

            return (signatureState, signerName);
        }
    }
}
