/*
 * Decides which detected products and missing patches the updater may offer. A product must pass
 * four checks in order: its signature is in the supported set, none of its name strings contains
 * the company name, the installer update strategy reports updates for it, and it is installed for
 * all users. The first check that fails ends the evaluation, and that rejection is logged at
 * Information level with its reason. Patches only go through the company-name check. The all-users
 * check can call the SDK, but only when the product itself leaves the scope unknown.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetProductInfo;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    [ExportEx(typeof(IProductFilter))]
    internal class ProductFilter : IProductFilter
    {
        /// <summary>
        /// Lazy, so the installer strategy is resolved only when a product first reaches the
        /// HasUpdates check.
        /// </summary>
        private readonly Lazy<IInstallerUpdateStrategy> _installerUpdateStrategy;
        private readonly ISupportedSignatureSet _supportedSignatures;
        private readonly IOpswatCore _opswatCore;
        private readonly string _companyName;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductFilter>(Component.PSU);

        /// <summary>
        /// The container uses this constructor, which supplies ProductDefinitions.CompanyName. The
        /// other constructor takes any company name directly.
        /// </summary>
        [ImportingConstructor]
        public ProductFilter(Lazy<IInstallerUpdateStrategy> installerUpdateStrategy, ISupportedSignatureSet supportedSignatures, 
            IOpswatCore opswatCore) : this(installerUpdateStrategy, supportedSignatures, opswatCore, ProductDefinitions.CompanyName)
        {
        }

        public ProductFilter(Lazy<IInstallerUpdateStrategy> installerUpdateStrategy, ISupportedSignatureSet supportedSignatures, 
            IOpswatCore opswatCore, string companyName)
        {
            _installerUpdateStrategy = installerUpdateStrategy;
            _supportedSignatures = supportedSignatures;
            _opswatCore = opswatCore;
            _companyName = companyName;
        }
        
        public bool IsSupported(ProductInfo product)
        {
            // A null product is rejected without a log entry; the same holds for a null patch
            // below.
            if (product == null)
            {
                return false;
            }

            if (!_supportedSignatures.IsSupported(product.Signature))
            {
                _logger.Information("Product {Signature} {Product} filtered out: unsupported signature", product.Signature, product.SignatureName);
                return false;
            }

            if (!IsSupported(product.SignatureName, product.Product?.Name, product.Vendor?.Name))
            {
                _logger.Information("Product {Signature} {Product} filtered out: unsupported vendor", product.Signature, product.SignatureName);
                return false;
            }

            if (!_installerUpdateStrategy.Value.HasUpdates(product.Signature))
            {
                _logger.Information("Product {Signature} {Product} filtered out: updating is not supported", product.Signature, product.SignatureName);
                return false;
            }

            // True accepts at once and false rejects without an SDK call. Null triggers an SDK
            // query, and a failed query (None) defaults to accepting.
            if (product.InstalledForAllUsers == true || (product.InstalledForAllUsers != false && IsInstalledForAllUsers(product.Signature).ValueOr(true)))
            {
                return true;
            }
            
            _logger.Information("Product {Signature} {Product} filtered out: unsupported installation scope PerUser", product.Signature, product.SignatureName);
            return false;
        }

        public bool IsSupported(MissingPatch patch)
        {
            if (patch == null)
            {
                return false;
            }

            if (IsSupported(patch.Title, patch.Product, patch.Vendor))
            {
                return true;
            }

            _logger.Information("Patch {Patch} filtered out: unsupported vendor", patch.Title);
            return false;
        }

        /// <summary>
        /// Every string that NonEmpty keeps must not contain the company name, and string.Contains
        /// compares ordinally and case-sensitively. If no strings remain, All returns true and the
        /// item is supported.
        /// </summary>
        private bool IsSupported(params string[] productInfoStrings)
        {
            return productInfoStrings.NonEmpty().All(str => !str.Contains(_companyName));
        }

        private Maybe<bool> IsInstalledForAllUsers(int productSignature)
        {
            // On success, a null InstalledForAllUsers counts as installed for all users. On
            // failure, the error is logged and None is returned, which the caller treats as true.
            var result = _opswatCore.GetProductInfo(productSignature, true, true);
            return result.Match(
                output => output.DetectedProduct.InstalledForAllUsers != false,
                err =>
                {
                    _logger.Error("Failed to get product info: {Error}", err);

                    return Maybe<bool>.None;
                });
        }
    }
}
