/*
 * Declares access to detected and excluded products and to excluding products or removing one
 * exclusion, each reporting success as a bool, with a matching event for each change and a
 * read-only auto-update flag.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Settings
{
    public interface ISoftwareUpdaterSettingsModel
    {
        IEnumerable<CachedProduct> GetDetectedProducts();

        IEnumerable<CachedProduct> GetExcludedProducts();

        bool ExcludeProducts(IEnumerable<CachedProduct> products);

        bool RemoveExcludedProduct(ProductIdentifier productId);

        event EventHandler<SoftwareUpdaterProductExcludedEventArgs> ProductsExcluded;

        event EventHandler<SoftwareUpdaterExcludedProductRemovedEventArgs> ExcludedProductRemoved;

        bool IsAutoUpdateEnabled { get; }
    }
}
