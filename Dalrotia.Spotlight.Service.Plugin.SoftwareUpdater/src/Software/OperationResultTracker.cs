/*
 * Turns finished scan and update results into telemetry calls on the event tracker. For a scan, it
 * first reports any products whose installed version parses as newer than the available one. It
 * then logs the scan as a user or background scan, depending on the source. Updates are logged the
 * same way with the product attached. Sources other than User and App produce no scan or update
 * event.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    [ExportEx(typeof(IOperationResultTracker))]
    internal class OperationResultTracker : IOperationResultTracker
    {
        private readonly IEventTracker _eventTracker;

        public OperationResultTracker(IEventTracker eventTracker)
        {
            _eventTracker = eventTracker;
        }

        public void ScanFinished(ScanResult result, OperationSource source)
        {
            var newerAvailableProducts = GetProductsWithNewerLocalVersion(result);
            // A null list (FoundProducts was null) and an empty list both skip the newer-version
            // event.
            if (newerAvailableProducts != null && newerAvailableProducts.Any())
            {
                _eventTracker.SoftwareUpdaterNewerVersionFound(newerAvailableProducts);
            }

            switch (source)
            {
                case OperationSource.User:
                    _eventTracker.SoftwareUpdaterScan(result);
                    break;
                case OperationSource.App:
                    _eventTracker.SoftwareUpdaterBackgroundScan(result);
                    break;
            }
        }

        public void UpdateFinished(UpdateResult result, ExtendedProduct product, OperationSource source)
        {
            switch (source)
            {
                case OperationSource.User:
                    _eventTracker.SoftwareUpdaterUpdate(result, product);
                    break;
                case OperationSource.App:
                    _eventTracker.SoftwareUpdaterBackgroundUpdate(result, product);
                    break;
            }
        }

        private static System.Collections.Generic.IReadOnlyList<Product> GetProductsWithNewerLocalVersion(
            ScanResult result)
        {
            var products = result.FoundProducts;
            if (products == null)
                return null;
            // Only the values of FoundProducts are examined. Products failing the version check
            // are dropped.
            return products.Values.Where(HasNewerInstalledVersion).ToList();
        }

        private static bool HasNewerInstalledVersion(Product product)
        {
            // Both display versions must be present and must parse with System.Version, which
            // needs at least major.minor, so "5" or "2.0-beta" leave the product out. Comparison
            // is numeric per component: installed 1.10 against available 1.9 gives CompareTo > 0,
            // and the product is reported.
            return product?.ProductVersion?.DisplayVersion != null &&
                product.AvailableProductVersion?.DisplayVersion != null &&
                System.Version.TryParse(product.ProductVersion.DisplayVersion, out var installedVersion) &&
                System.Version.TryParse(product.AvailableProductVersion.DisplayVersion, out var availableVersion) &&
                installedVersion.CompareTo(availableVersion) > 0;
        }
    }
}
