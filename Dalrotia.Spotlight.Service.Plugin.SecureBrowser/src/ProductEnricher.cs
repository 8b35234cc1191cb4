/*
 * Sets the product's secure browser flag from the secure browser service whenever a product is
 * enriched.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface.Services.MessageHandlers;
using Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Services;

namespace Dalrotia.Spotlight.Service.Plugin.SecureBrowser
{
    [ExportEx(typeof(IProductEnricher))]
    public class ProductEnricher : IProductEnricher
    {
        readonly ISecureBrowserService _secureBrowserService;

        public ProductEnricher(ISecureBrowserService secureBrowserService)
        {
            _secureBrowserService = secureBrowserService;
        }

        public void Enrich(Product product)
        {
            // The service is asked anew on every call; nothing is cached here.
            product.IsSecureBrowserInstalled = _secureBrowserService.IsBrowserInstalled();
        }
    }
}
