/*
 * Gives the settings page the updater's auto-update flag and its detected and excluded product
 * lists, each read through the service client on every call, with null responses turned into false
 * or empty sequences. Changes to the exclusion list go through the same client. The two events are
 * raised only after the service reports success, so listeners never hear of a change the service
 * rejected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Settings
{
    /// <summary> Auto Update Model for Settings </summary>
    [ExportEx(typeof(ISoftwareUpdaterSettingsModel), IfAlreadyExported = IfAlreadyExported.Keep)]
    public class SoftwareUpdaterSettingsModel : ISoftwareUpdaterSettingsModel
    {
        private readonly ISoftwareUpdaterServiceClient _softwareUpdaterService;

        public SoftwareUpdaterSettingsModel(ISoftwareUpdaterServiceClient softwareUpdaterService)
        {
            _softwareUpdaterService = softwareUpdaterService;
        }

        /// <summary>
        /// Queried on every read; a null response or a null state yields false.
        /// </summary>
        public bool IsAutoUpdateEnabled => _softwareUpdaterService.GetAutoUpdateState()?.State?.IsEnabled ?? false;

        public event EventHandler<SoftwareUpdaterProductExcludedEventArgs> ProductsExcluded;

        public event EventHandler<SoftwareUpdaterExcludedProductRemovedEventArgs> ExcludedProductRemoved;


        public IEnumerable<CachedProduct> GetDetectedProducts()
        {
            // Either a null response or a null product list becomes an empty sequence, so callers
            // can enumerate without null checks.
            var products = _softwareUpdaterService.GetDetectedProducts()?.Products;
            return products ?? Enumerable.Empty<CachedProduct>();
        }

        public IEnumerable<CachedProduct> GetExcludedProducts()
        {
            var products = _softwareUpdaterService.GetExcludedProducts()?.Products;
            return products ?? Enumerable.Empty<CachedProduct>();
        }

        public bool ExcludeProducts(IEnumerable<CachedProduct> products)
        {
            // Materialized once so a lazy input is enumerated a single time, and the service
            // request and the event see the same products.
            products = products.ToArray();

            var result = _softwareUpdaterService.ExcludeProducts(new SoftwareUpdaterExcludeProductArgs
            {
                Products = products.ToList()
            }).IsSuccess();

            if (result)
            {
                // Gets its own list, separate from the one sent to the service.
                ProductsExcluded?.Invoke(this, new SoftwareUpdaterProductExcludedEventArgs
                {
                    Products = products.ToList()
                });
            }

            return result;
        }

        public bool RemoveExcludedProduct(ProductIdentifier productId)
        {
            var result = _softwareUpdaterService.RemoveExcludedProduct(new SoftwareUpdaterProductArgs
            {
                Product = productId
            }).IsSuccess();

            if (result)
            {
                // Fires only when the service reports success; on failure the method just returns
                // false.
                ExcludedProductRemoved?.Invoke(this, new SoftwareUpdaterExcludedProductRemovedEventArgs
                {
                    ProductId = productId
                });
            }

            return result;
        }
    }

    public class SoftwareUpdaterProductExcludedEventArgs : EventArgs
    {
        public List<CachedProduct> Products { get; set; }
    }

    public class SoftwareUpdaterExcludedProductRemovedEventArgs : EventArgs
    {
        public ProductIdentifier ProductId { get; set; }
    }
}
