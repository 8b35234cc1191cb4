/*
 * Builds the product section with the fixed product id, the current product version and the
 * culture name of the product language, such as "en-US".
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Core.Language;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    [ExportEx(typeof(IProductFactory))]
    internal class ProductFactory : IProductFactory
    {
        private readonly ILanguage _language;

        public ProductFactory(ILanguage language)
        {
            _language = language;
        }

        /// <summary>
        /// Sets the same id and version as Product's defaults, explicitly; only the language is
        /// added.
        /// </summary>
        public Product Create() =>
            new Product
            {
                Id = Spotlight.Service.Core.Telemetry.Burger.Dto.ProductId.Dalrotia,
                Language = _language.GetProductCulture().Name,
                Version = ProductDefinitions.Version
            };
    }
}
