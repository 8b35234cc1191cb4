/*
 * Dictionary of extended products keyed by identifier, built from service Products or from
 * ExtendedProducts. Service products are converted first. Entries with a null product, identifier
 * or Id string are skipped, and a duplicate identifier makes Add throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    [Serializable]
    public class ProductDictionary : Dictionary<ProductIdentifier, ExtendedProduct>
    {
        public ProductDictionary()
        {
        }

        /// <summary>
        /// Chains to the ExtendedProduct constructor; a null sequence passes through as null and
        /// yields an empty dictionary.
        /// </summary>
        public ProductDictionary(IEnumerable<Product> products)
            : this(products?.Select(ExtendedProduct.FromProduct))
        {
        }

        public ProductDictionary(IEnumerable<ExtendedProduct> products)
        {
            products?.Where(product => product?.Id?.Id != null).ForEach(Add);
        }

        /// <summary>
        /// Lets the base Dictionary rebuild entries during binary deserialization.
        /// </summary>
        protected ProductDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// True when at least one value is in the Updating state; false for an empty dictionary.
        /// </summary>
        public bool IsAnyUpdating => Values.Any(value => value.State == AppWorkflowState.Updating);

        private void Add(ExtendedProduct product)
        {
            Add(product.Id, product);
        }
    }
}
