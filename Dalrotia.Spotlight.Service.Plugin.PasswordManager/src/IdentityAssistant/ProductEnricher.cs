/*
 * Marks a product as offering Identity Assist only when the feature set contains the integrated
 * identity assistant feature and the service host reports support.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface.Services.MessageHandlers;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IProductEnricher))]
    internal class ProductEnricher : IProductEnricher
    {
        private readonly IProductFeatureSet _featureSet;
        private readonly IIdentityAssistantServiceHost _identityAssistantService;

        public ProductEnricher(IProductFeatureSet featureSet, IIdentityAssistantServiceHost identityAssistantService)
        {
            _featureSet = featureSet;
            _identityAssistantService = identityAssistantService;
        }

        public void Enrich(Product product)
        {
            // The && short-circuits, so IsSupported is queried only when the feature is present.
            // The flag is written on every call, so a false result clears an earlier true.
            product.IsIdentityAssistAvailable = _featureSet.Contains("IntegratedIdentityAssistant") == true &&
                                                _identityAssistantService.IsSupported().Data;
        }
    }
}
