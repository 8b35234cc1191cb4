/*
 * Decides whether a detected product or a missing patch is supported, with one overload for each
 * input type.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    using DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
    using DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
    internal interface IProductFilter
    {
        bool IsSupported(ProductInfo product);

        bool IsSupported(MissingPatch patch);
    }
}
