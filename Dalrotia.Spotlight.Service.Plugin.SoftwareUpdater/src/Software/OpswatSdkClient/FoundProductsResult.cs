/*
 * Sorts the per-product outcomes of a scan into supported and unsupported dictionaries keyed by
 * product Id, and collects every error in a list. The sorting is done once in the constructor, and
 * the coordinator then reads the three collections.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Common.Guards;
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products;

    internal class FoundProductsResult
    {
        public FoundProductsResult(IEnumerable<Result<ProductWrapper, OpswatSdkError>> results)
        {
            // A null sequence is rejected by the guard, and the sequence is materialized once
            // before the loop walks it.
            results = results.NotNull(nameof(results)).ToArray();

            foreach (var result in results)
            {
                result.Match(
                    productWrapper =>
                    {
                        var productsCollection = productWrapper.IsSupported ? SupportedProducts : UnsupportedProducts;
                        // The indexer is used rather than Add, so a duplicate Id replaces the
                        // earlier entry instead of throwing, and the last one wins.
                        productsCollection[productWrapper.Product.Id] = productWrapper.Product;
                    },
                    error => EncounteredErrors.Add(error));
            }
        }

        public Dictionary<ProductIdentifier, Product> SupportedProducts { get; } = new Dictionary<ProductIdentifier, Product>();

        public Dictionary<ProductIdentifier, Product> UnsupportedProducts { get; } = new Dictionary<ProductIdentifier, Product>();

        public List<OpswatSdkError> EncounteredErrors { get; } = new List<OpswatSdkError>();
    }
}
