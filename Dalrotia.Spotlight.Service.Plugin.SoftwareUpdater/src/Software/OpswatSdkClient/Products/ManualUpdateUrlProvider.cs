/*
 * Turns a detected product into a manual update link by asking the vulnerability module for its
 * remediations by signature.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products;

using System;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability;
using DryIocAttributes;

[ExportEx(typeof(IManualUpdateUrlProvider))]
internal sealed class ManualUpdateUrlProvider : IManualUpdateUrlProvider
{
    private readonly IOpswatVulnerability _opswatVulnerability;

    public ManualUpdateUrlProvider(IOpswatVulnerability opswatVulnerability) =>
        _opswatVulnerability = opswatVulnerability;

    /// <summary>
    /// Null covers both a failed lookup and a link that is not an absolute URI, so callers need
    /// only one check.
    /// </summary>
    public Uri? GetUrl(ProductInfo product) =>
        _opswatVulnerability.GetRemediations(product.Signature, 1).Match(
            remediations => Uri.TryCreate(remediations.RemediationLink, UriKind.Absolute, out var url)
                ? url
                : null,
            _ => null);
}
