/*
 * Builds Product instances from three sources. A supported detected product can fail with an SDK
 * error through Result. An unsupported detected product cannot fail by its signature. A missing
 * patch is paired with the patch-management product's signature.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;

    internal interface IProductFactory
    {
        Result<Product, OpswatSdkError> CreateFromProduct(ProductInfo product);

        Product CreateFromUnsupportedProduct(ProductInfo unsupportedProduct);

        Product CreateFromPatch(int patchManagementProductSignature, MissingPatch missingPatch);
    }
}
