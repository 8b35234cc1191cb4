/*
 * Calls LoadPatchDatabase on IOpswatVulnerability with checkOnly set to 1 and returns the
 * supported and self-update signature IDs together as a HashSet. When loading fails, it logs the
 * error code and description and returns None instead.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.LoadPatchDatabase;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    [ExportEx(typeof(ISupportedSignaturesProvider))]
    internal class SupportedSignaturesProvider : ISupportedSignaturesProvider
    {
        private readonly IOpswatVulnerability _opswatVulnerability;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SupportedSignaturesProvider>(Component.Undefined);

        public SupportedSignaturesProvider(IOpswatVulnerability opswatVulnerability)
        {
            _opswatVulnerability = opswatVulnerability;
        }

        public Maybe<ICollection<int>> GetSignatures()
        {
            var loadedSignatures = LoadSignatures();
            // The HashSet drops IDs that appear in both arrays and gives average constant-time
            // Contains lookups; None passes through unchanged.
            return loadedSignatures.Select(signatures => (ICollection<int>)new HashSet<int>(signatures));
        }

        private Maybe<int[]> LoadSignatures()
        {
            const int checkOnly = 1;
            var loadPatchDbRes = _opswatVulnerability.LoadPatchDatabase(checkOnly, null, null);
            // Supported signatures come first and self-update signatures follow: [10, 20] and [20,
            // 30] give [10, 20, 20, 30], which GetSignatures then reduces to {10, 20, 30}.
            return loadPatchDbRes.Match(database => (Maybe<int[]>)database.Details.SupportSignatures.Concat(database.Details.SelfUpdateSignatures).ToArray(), err =>
            {
                _logger.Error("Failed to load signatures. Error: {Code} {Error}", err.Code, err.Description);
                return Maybe<int[]>.None;
            });
        } 
    }
}
