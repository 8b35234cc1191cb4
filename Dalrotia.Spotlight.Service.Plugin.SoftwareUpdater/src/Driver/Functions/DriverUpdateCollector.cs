/*
 * Keeps a list of products that describe the installed drivers and marks those for which Windows
 * Update reports an update, using DriverManager for device enumeration, search and install. Scan
 * rebuilds everything under a lock in this order: clear, enumerate devices, convert them to
 * products, search, and flag matches as outdated. UpdateDriverProduct takes the same lock, looks
 * up an outdated product by Guid and installs the first matching update from the last search, so a
 * Scan must have found it first. In mock mode placeholder products are added, and the placeholder
 * identifiers return canned results without contacting Windows Update.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.DeviceObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DryIocAttributes;
using WUApiLib;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions
{
    [ExportEx]
    public class DriverUpdateCollector
    {
        private readonly DriverManager _driverManager;
        private List<Product> _products;
        /// <summary>
        /// Makes Scan and UpdateDriverProduct wait for each other, so an install never runs while
        /// the product list and update metadata are being rebuilt.
        /// </summary>
        private readonly object _lockObject = new object();

        public DriverUpdateCollector(IRegistry registry)
        {
            _driverManager = new DriverManager(registry);
            _products = new List<Product>();
        }

        /// <summary>
        /// Filters the last scan's products to drivers that carry the Installed flag.
        /// </summary>
        public List<Product> GetInstalledApplications()
        {
            return _products.Where(p => p.IsDriver && p.Group.HasFlag(ProductGroups.Installed)).ToList();
        }

        /// <summary>
        /// Cancellation is checked only between steps; a running enumeration or search is not
        /// interrupted. A cancellation after clearing leaves the lists empty or partly rebuilt.
        /// </summary>
        public virtual void Scan(bool isMocked = false, CancellationToken cancellationToken = default)
        {
            lock (_lockObject)
            {
                cancellationToken.ThrowIfCancellationRequested();

                ClearProductLists();

                cancellationToken.ThrowIfCancellationRequested();

                _driverManager.CollectCurrentInstalledDrivers();

                cancellationToken.ThrowIfCancellationRequested();

                // In mock mode UpdateProductCollection takes the first device for placeholder
                // icons, so it is only called when at least one device exists.
                if (_driverManager.LocalInstalledDrivers.Count != 0)
                {
                    UpdateProductCollection(_driverManager.LocalInstalledDrivers, isMocked);
                }

                cancellationToken.ThrowIfCancellationRequested();

                SearchWebForUpdates(isMocked);
            }
        }

        /// <summary>
        /// The placeholder identifiers return fixed results after a delay; any other Guid must
        /// match an outdated product, or First throws InvalidOperationException.
        /// </summary>
        public DriverUpdateResult? UpdateDriverProduct(string driverGuid)
        {
            lock (_lockObject)
            {
                if (driverGuid == "a0.0.0.0" || driverGuid == "b0.0.0.0")
                {
                    System.Threading.Thread.Sleep(1000);

                    var driverInfos = new List<DriverUpdateInfo>
                        { new DriverUpdateInfo { DriverHardwareId = driverGuid, Successful = true } };

                    var result = new DriverUpdateResult
                        { FailedCount = 0, RebootNeeded = false, SuccessfulCount = 1, UpdateInfos = driverInfos };
                    return result;
                }

                if (driverGuid == "c0.0.0.0")
                {
                    System.Threading.Thread.Sleep(2000);

                    var driverInfos = new List<DriverUpdateInfo>
                        { new DriverUpdateInfo { DriverHardwareId = "c0.0.0.0", Successful = false } };

                    var result = new DriverUpdateResult
                        { FailedCount = 1, RebootNeeded = false, SuccessfulCount = 1, UpdateInfos = driverInfos };
                    return result;
                }

                if (driverGuid == "d0.0.0.0")
                {
                    System.Threading.Thread.Sleep(2000);

                    var driverInfos = new List<DriverUpdateInfo>
                        { new DriverUpdateInfo { DriverHardwareId = "d0.0.0.0", Successful = true } };

                    var result = new DriverUpdateResult
                        { FailedCount = 0, RebootNeeded = true, SuccessfulCount = 1, UpdateInfos = driverInfos };
                    return result;
                }

                var product = _products.First(p => p.Guid == driverGuid && p.Group.HasFlag(ProductGroups.Outdated));
                return _driverManager.InstallDriverUpdate(CreateUpdateMetadataCollection(product));
            }
        }

        private void ClearProductLists()
        {
            _products = new List<Product>();
            _driverManager.ClearLists();
        }

        /// <summary>
        /// FilterProducts runs when the search stored updates, and again in mock mode so the
        /// placeholders are flagged even if the search found nothing; repeating it sets the same
        /// flags again.
        /// </summary>
        private void SearchWebForUpdates(bool isMock = false)
        {
            if (_driverManager.IsDriverUpdateAvailable() && _driverManager.UpdatesCollectionMetadata.Count != 0)
            {
                FilterProducts();
            }

            if (isMock)
            {
                FilterProducts();
            }
        }

        /// <summary>
        /// Each device becomes a product in Installed and Uptodate state, with its hardware ID as
        /// Guid; List.Contains uses Product's equality to skip duplicates.
        /// </summary>
        private void UpdateProductCollection(
            IEnumerable<SwuDeviceObject> currentInstalledDevices,
            bool isMocked = false)
        {
            var devices = currentInstalledDevices.ToList();
            foreach (var currentInstalledDevice in devices)
            {
                var tmpProduct = new Product
                {
                    DisplayName = currentInstalledDevice.DeviceName,
                    DisplayVersion = currentInstalledDevice.DeviceVersion,
                    DisplayIcon = currentInstalledDevice.DeviceIconLarge,
                    Guid = currentInstalledDevice.HardwareId,
                    Group = ProductGroups.Installed | ProductGroups.Uptodate,
                    DriverClass = currentInstalledDevice.DeviceClass,
                    IsOutDated = false,
                    IsDriver = true
                };

                if (!_products.Contains(tmpProduct))
                {
                    _products.Add(tmpProduct);
                }
            }

            if (!isMocked)
            {
                return;
            }

            // The first device lends its icon and class to the three placeholders.
            var dummyIcon = devices.First();
            _products.Add(new Product
            {
                DisplayName = "Dalrotia Mocked Driver",
                DisplayVersion = "1.0",
                DisplayIcon = dummyIcon.DeviceIconLarge,
                Guid = "a0.0.0.0",
                Group = ProductGroups.Installed | ProductGroups.Uptodate,
                DriverClass = dummyIcon.DeviceClass,
                IsOutDated = false,
                IsDriver = true
            });

            _products.Add(new Product
            {
                DisplayName = "Dalrotia Mocked Driver 2",
                DisplayVersion = "42.0",
                DisplayIcon = dummyIcon.DeviceIconLarge,
                Guid = "b0.0.0.0",
                Group = ProductGroups.Installed | ProductGroups.Uptodate,
                DriverClass = dummyIcon.DeviceClass,
                IsOutDated = false,
                IsDriver = true
            });

            _products.Add(new Product
            {
                DisplayName = "Dalrotia Mocked Driver 3 - Will Fail",
                DisplayVersion = "42.0",
                DisplayIcon = dummyIcon.DeviceIconLarge,
                Guid = "c0.0.0.0",
                Group = ProductGroups.Installed | ProductGroups.Uptodate,
                DriverClass = dummyIcon.DeviceClass,
                IsOutDated = false,
                IsDriver = true
            });
        }

        /// <summary>
        /// A product is outdated when its upper-cased Guid contains an update's upper-cased
        /// DriverHardwareID; for example, the Guid "ABC\DEF_1&amp;REV_02" matches the ID
        /// "abc\def_1". Matching adds Outdated and removes Uptodate. The cast assumes the stored
        /// updates came from the driver-only search.
        /// </summary>
        private void FilterProducts()
        {
            foreach (var product in _products)
            {
                if (product?.Guid != null && product.IsDriver)
                {
                    for (var j = 0; j < _driverManager.UpdatesCollectionMetadata.Count; j++)
                    {
                        var tmpDriverUpdateMetadata = (IWindowsDriverUpdate)_driverManager.UpdatesCollectionMetadata[j];
                        if (product.Guid.ToUpper().Contains(tmpDriverUpdateMetadata.DriverHardwareID.ToUpper()))
                        {
                            product.IsOutDated = true;
                            product.Group |= product.Group | ProductGroups.Outdated;
                            product.Group &= (~ProductGroups.Uptodate);
                        }
                    }

                    // Placeholder identifiers are flagged outdated whatever the search returned.
                    if (product.Guid == "a0.0.0.0" || product.Guid == "b0.0.0.0" || product.Guid == "c0.0.0.0" ||
                        product.Guid == "d0.0.0.0")
                    {
                        product.IsOutDated = true;
                        product.Group |= product.Group | ProductGroups.Outdated;
                        product.Group &= (~ProductGroups.Uptodate);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first matching update is returned; with no match the collection is empty, and
        /// InstallDriverUpdate then returns null.
        /// </summary>
        private UpdateCollection CreateUpdateMetadataCollection(Product product)
        {
            var updateMetadataCollection = new UpdateCollection();
            for (var i = 0; i < _driverManager.UpdatesCollectionMetadata.Count; i++)
            {
                var tmpDriverUpdateMetadata = (IWindowsDriverUpdate)_driverManager.UpdatesCollectionMetadata[i];
                if (product.Guid.ToUpper().Contains(tmpDriverUpdateMetadata.DriverHardwareID.ToUpper()))
                {
                    var updateMetadata = _driverManager.UpdatesCollectionMetadata[i];
                    updateMetadataCollection.Add(updateMetadata);
                    return updateMetadataCollection;
                }
            }

            return updateMetadataCollection;
        }
    }
}
