/*
 * Maps SDK severity strings onto ProductUpdateSeverity. For a detected product the severity comes
 * from a vulnerability lookup by signature. For a missing patch it comes from the patch's own
 * Severity field. Both paths share one case-insensitive mapping.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    [ExportEx(typeof(IUpdateSeverityProvider))]
    internal sealed class UpdateSeverityProvider : IUpdateSeverityProvider
    {
        private readonly IOpswatVulnerability _opswatVulnerability;

        public UpdateSeverityProvider(IOpswatVulnerability opswatVulnerability)
        {
            _opswatVulnerability = opswatVulnerability;
        }
        
        public ProductUpdateSeverity GetSeverity(ProductInfo detectedProduct)
        {
            // The lookup is limited to the CVE, MSB and KB categories. Any lookup error yields
            // Unknown instead of an error.
            var result = _opswatVulnerability.GetProductVulnerability(detectedProduct.Signature, new[] { "CVE", "MSB", "KB" }, 1);
            
            return result.Match(
                vulnerability => GetSeverity(vulnerability.Severity), 
                _ => ProductUpdateSeverity.Unknown);
        }

        public ProductUpdateSeverity GetSeverity(MissingPatch missingPatch)
        {
            return GetSeverity(missingPatch.Severity);
        }

        private static ProductUpdateSeverity GetSeverity(string severity)
        {
            // Lowercasing lets "Critical" and "CRITICAL" both map to Critical. Moderate becomes
            // Medium and important becomes High. Any other string becomes Unknown.
            switch (severity.ToLowerInvariant())
            {
                case "low": return ProductUpdateSeverity.Low;
                case "moderate": return ProductUpdateSeverity.Medium;
                case "important": return ProductUpdateSeverity.High;
                case "critical": return ProductUpdateSeverity.Critical;
                default: return ProductUpdateSeverity.Unknown;
            }
        }
    }
}
