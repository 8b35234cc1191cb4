/*
 * Maps a detected product to a Uri for updating it manually.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    using System;
    using DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;

    internal interface IManualUpdateUrlProvider
    {
        Uri GetUrl(ProductInfo product);
    }
}
