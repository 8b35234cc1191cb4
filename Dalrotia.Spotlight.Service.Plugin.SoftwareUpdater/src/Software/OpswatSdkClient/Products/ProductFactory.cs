/*
 * Builds Product data contracts for the updater from three inputs: detected products, products
 * that are not supported, and missing patches. Only detected products need SDK lookups.
 * CreateFromProduct first asks the vulnerability module for the product's patch level.
 * CreateProduct then merges that result with the current version, icon, severity and manual update
 * URL from the injected providers. A product whose signature is in the update-on-reboot cache
 * counts as up to date even when the SDK still reports it as outdated. Lookup errors are returned
 * to the caller as Result errors; most of them are also logged.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetProductPatchLevel;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Vulnerability.DTO.GetProductVulnerability;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
using DryIocAttributes;
using Serilog;
using Serilog.Events;
using System;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    [ExportEx(typeof(IProductFactory))]
    internal sealed class ProductFactory : IProductFactory
    {
        private readonly IOpswatVulnerability _opswatVulnerability;
        private readonly IVersionInfoProvider _versionInfoProvider;
        private readonly IUpdateSeverityProvider _updateSeverityProvider;
        private readonly IManualUpdateUrlProvider _manualUpdateUrlProvider;
        private readonly IProductIconProvider _productIconProvider;
        private readonly IUpdateOnRebootCache _updateOnRebootCache;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductFactory>(Component.PSU);

        public ProductFactory(IOpswatVulnerability opswatVulnerability, IVersionInfoProvider versionInfoProvider, IUpdateSeverityProvider updateSeverityProvider,
            IManualUpdateUrlProvider manualUpdateUrlProvider, IProductIconProvider productIconProvider, IUpdateOnRebootCache updateOnRebootCache)
        {
            _opswatVulnerability = opswatVulnerability;
            _versionInfoProvider = versionInfoProvider;
            _updateSeverityProvider = updateSeverityProvider;
            _manualUpdateUrlProvider = manualUpdateUrlProvider;
            _productIconProvider = productIconProvider;
            _updateOnRebootCache = updateOnRebootCache;
        }

        public Result<Product, OpswatSdkError> CreateFromProduct(ProductInfo product)
        {
            // Success builds the full product. Failure returns the SDK error unchanged, so the
            // caller decides how to treat a missing product.
            return _opswatVulnerability
                .GetProductPatchLevel(product.Signature, 1)
                .Match(
                    patchLevel => (Result<Product, OpswatSdkError>) CreateProduct(product, patchLevel),
                    error =>
                    {
                        // ProductNotFound goes back to the caller without a log entry. Every other
                        // error code is written at Error level first.
                        if (error.Code != OpswatSdkError.ErrorCode.ProductNotFound)
                        {
                            LogProduct(LogEventLevel.Error, product, $"Could not get patch level for product: {error}.");
                        }
                        return Result<Product, OpswatSdkError>.Error(error);
                    });
        }

        /// <summary>
        /// Only Id (the signature as text) and Name are filled in. State, versions, severity and
        /// icon keep the defaults of Product.
        /// </summary>
        public Product CreateFromUnsupportedProduct(ProductInfo unsupportedProduct)
        {
            return new Product
            {
                Id = unsupportedProduct.Signature.ToString(),
                Name = unsupportedProduct.SignatureName,
            };
        }

        /// <summary>
        /// Patch-based products get a composite Id built from the patch-management product
        /// signature and the patch. They are always marked UpdateAvailable and get an empty
        /// ProductIcon with no bitmap.
        /// </summary>
        public Product CreateFromPatch(int patchManagementProductSignature, MissingPatch missingPatch)
        {
            return new Product
            {
                Id = new ComplexProductId(patchManagementProductSignature, missingPatch).ToString(),
                Name = missingPatch.Title,
                ProductState = ProductState.UpdateAvailable,
                IsOptional = missingPatch.Optional,
                ProductUpdateSeverity = _updateSeverityProvider.GetSeverity(missingPatch),
                ProductIcon = new ProductIcon()
            };
        }

        private Product CreateProduct(ProductInfo detectedProduct, GetProductPatchLevelOutput patchLevel)
        {
            // The same identifier serves as the product Id and as the key into the
            // update-on-reboot cache.
            var productId = new ProductIdentifier(detectedProduct.Signature.ToString());
            // Example: if IsCurrent is false but the cache contains this id, isUpToDate is true
            // and the state becomes UpToDate.
            var isUpToDate = patchLevel.IsCurrent || _updateOnRebootCache.Contains(productId);
            // VersionInfoProvider does not fail when the lookup fails; it returns a VersionInfo
            // whose fields are null, so DisplayVersion may be null.
            var currentVersion = _versionInfoProvider.GetVersion(detectedProduct.Signature);

            // Name falls back from SignatureName to Product.Name.
            // AvailableProductVersion.DisplayVersion is null when the patch level has no Details.
            return new Product
            {
                Id = productId,
                Name = detectedProduct.SignatureName ?? detectedProduct.Product?.Name,
                ProductState = isUpToDate ? ProductState.UpToDate : ProductState.UpdateAvailable,
                IsOptional = false,
                ProductIcon = _productIconProvider.GetIcon(detectedProduct),
                ProductVersion = new ProductVersion
                {
                    DisplayVersion = currentVersion.Version
                },
                AvailableProductVersion = new ProductVersion
                {
                    DisplayVersion = patchLevel.Details?.Version
                },
                ProductUpdateSeverity = _updateSeverityProvider.GetSeverity(detectedProduct),
                ManualUpdateUrl = _manualUpdateUrlProvider.GetUrl(detectedProduct)
            };
        }
        
        /// <summary>
        /// Writes a structured entry with the signature, signature name and product name. Product
        /// may be null, hence the null-conditional access.
        /// </summary>
        private void LogProduct(LogEventLevel level, ProductInfo product, string message)
        {
            _logger.Write(level, "{Message}. Signature: {Signature}, SignatureName: {SignatureName}, ProductName: {ProductName}", 
                message, product.Signature, product.SignatureName, product.Product?.Name);
        }
    }
}
