/*
 * Pairs a Product with a flag saying whether the updater supports it. Supported and Unsupported
 * are shorthand factories for the two flag values.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    internal class ProductWrapper
    {
        public ProductWrapper(Product product, bool isSupported)
        {
            Product = product;
            IsSupported = isSupported;
        }

        public Product Product { get; }
        public bool IsSupported { get; }

        public static ProductWrapper Supported(Product product) => new ProductWrapper(product, true);
        public static ProductWrapper Unsupported(Product product) => new ProductWrapper(product, false);
    }
}
