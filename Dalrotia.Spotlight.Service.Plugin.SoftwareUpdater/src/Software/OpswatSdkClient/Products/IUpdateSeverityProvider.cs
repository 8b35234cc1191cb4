/*
 * Rates update severity for either a detected product or a single missing patch, returning the
 * same ProductUpdateSeverity type for both.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
    using DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;

    internal interface IUpdateSeverityProvider
    {
        ProductUpdateSeverity GetSeverity(ProductInfo detectedProduct);

        ProductUpdateSeverity GetSeverity(MissingPatch missingPatch);
    }
}
