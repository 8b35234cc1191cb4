/*
 * Turns a collection of detected products into a found-products result asynchronously, reporting
 * integer progress and accepting a cancellation token.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
    using DevelopmentKit.Opswat.Oesis.Modules.Manageability;
    
    internal interface IProductComposer
    {
        Task<FoundProductsResult> ComposeAsync(ICollection<ProductInfo> products, Action<int> progressReporter, CancellationToken cancellationToken);
    }
}
