/*
 * Returns the ProductIcon to show for a detected product.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;

    internal interface IProductIconProvider
    {
        ProductIcon GetIcon(ProductInfo detectedProduct);
    }
}
