/*
 * Rewrites the cached list of excluded products so that each entry becomes the matching currently
 * detected product, matched by Id first and then by Name. Entries with no match are dropped. Run
 * does this at most once per instance, under a lock. It skips the work entirely once the persisted
 * flag in the Old settings section is true, and it writes that flag after Migrate so later
 * instances skip as well.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching
{
    [ExportEx(typeof(IExcludedProductsMigration), IfAlreadyExported.Throw)]
    public class ExcludedProductsMigration : IExcludedProductsMigration
    {
        private readonly IProductCache _productCache;
        private readonly IGlobalSettings _settings;
        /// <summary>
        /// Set only after the flag has been persisted, and only read or written while holding
        /// _migrationPerformedLockObject.
        /// </summary>
        private bool _isMigrationPerformed;
        private readonly object _migrationPerformedLockObject = new object();

        public ExcludedProductsMigration(IProductCache productCache, IGlobalSettings settings)
        {
            _productCache = productCache;
            _settings = settings;
        }

        private bool IsMigrationAllowed => !_settings.Read(SettingsSections.Old, "IsCacheMigratedToOpswat", false);

        public void Run()
        {
            lock (_migrationPerformedLockObject)
            {
                if (_isMigrationPerformed || !IsMigrationAllowed)
                {
                    return;
                }

                Migrate();

                // Written only after Migrate returns, so if Migrate throws, the next Run attempts
                // the migration again.
                _settings.Write(SettingsSections.Old, "IsCacheMigratedToOpswat", true);

                _isMigrationPerformed = true;
            }
        }

        private void Migrate()
        {
            var detectedProducts = _productCache.GetDetectedProducts() ?? System.Array.Empty<CachedProduct>();

            // Detected product Ids must be distinct here, because ToDictionary throws on a
            // repeated key.
            var productsById = detectedProducts.ToDictionary(product => product.Id);
            // Names are made distinct before keying so a repeated name cannot make ToDictionary
            // throw, and one product per name remains.
            var productsByName = detectedProducts.DistinctBy(product => product.Name).ToDictionary(product => product.Name);

            // Example: an excluded entry with Id "a" and Name "X", where no detected product has
            // Id "a" but one has Name "X", is replaced by that detected product. An entry matching
            // neither lookup becomes null and is removed by NonNull.
            var excludedProducts = (_productCache.GetExcludedProducts() ?? System.Array.Empty<CachedProduct>())
                .Select(product =>
                    productsById.GetValueOrDefault(product.Id)
                    ?? productsByName.GetValueOrDefault(product.Name))
                .NonNull()
                .ToArray();
            _productCache.SetExcludedProducts(excludedProducts);
        }
    }
}
