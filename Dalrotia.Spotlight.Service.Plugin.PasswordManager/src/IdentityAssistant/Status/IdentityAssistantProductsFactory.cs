/*
 * Turns a JSON status payload into a list of identity-assistant products, with one entry for each
 * product section the payload contains. Create deserializes the payload into a StatusResponse and
 * maps the IdentityAssist section to the Premium edition and the DwmLite section to the Lite
 * edition, both through CreateProduct. It returns None for null or empty input and for any
 * exception thrown while parsing or mapping.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status.Dto;
using DryIocAttributes;
using LoggerFactory = Dalrotia.Spotlight.Common.Utils.Logging.LoggerFactory;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant.Status
{
    [ExportEx(typeof(IIdentityAssistantProductsFactory))]
    internal class IdentityAssistantProductsFactory : IIdentityAssistantProductsFactory
    {
        private readonly IJsonConverter _jsonConverter;

        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantProductsFactory>();

        public IdentityAssistantProductsFactory(IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// A payload that parses but has neither section yields a present, empty list rather than
        /// None.
        /// </summary>
        public Maybe<IReadOnlyList<IdentityAssistantProduct>> Create(string jsonPayload)
        {
            if (string.IsNullOrEmpty(jsonPayload))
            {
                _logger.Verbose("Empty response");
                return Maybe.None;
            }

            try
            {
                var response = _jsonConverter.Deserialize<StatusResponse>(jsonPayload);

                // Premium is added before Lite, so a payload with both sections gives two items in
                // that order.
                var result = new List<IdentityAssistantProduct>();
                var products = response.Products;
                // If Products is null, this access throws and the catch below turns it into None.
                if (products.IdentityAssist is {})
                {
                    result.Add(CreateProduct(ProductEdition.Premium, products.IdentityAssist.Value));
                }

                if (products.DwmLite is {})
                {
                    result.Add(CreateProduct(ProductEdition.Lite, products.DwmLite.Value));
                }

                _logger.Verbose("Successfully parsed {Count} products", result.Count);

                return result;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to parse response");
                return Maybe.None;
            }
        }

        private static IdentityAssistantProduct CreateProduct(ProductEdition edition, Dto.Product product)
        {
            // When Dashboard is absent, the path passed on is null.
            return new IdentityAssistantProduct(
                edition,
                product.SubscriptionStatus,
                product.TileAction,
                product.Dashboard?.Path);
        }
    }
}
