/*
 * Serializable snapshot of a software product's id, name and icon, built from a data-contract
 * Product.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    [Serializable]
    public class CachedProduct
    {
        public ProductIdentifier Id { get; set; }
        public string Name { get; set; }
        public ProductIcon Icon { get; set; }

        public static CachedProduct FromProduct(Product product)
        {
            // Guard.NotNull checks product before its first use. The icon reference is shared with
            // the source product rather than duplicated.
            return new CachedProduct {Id = Guard.NotNull(product, nameof(product)).Id, Name = product.Name, Icon = product.ProductIcon};
        }
    }
}
