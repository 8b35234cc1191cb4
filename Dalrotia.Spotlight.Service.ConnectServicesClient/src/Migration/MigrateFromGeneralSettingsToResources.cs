/*
 * Moves cached values from the GeneralSettings registry key to the Resources key under the product
 * key at startup. Run first checks whether any listed value still exists under GeneralSettings. If
 * so, each value is copied with its registry kind and deleted from the old key, and finally the
 * Resources key is protected. Because migrated values are deleted, later runs find nothing and
 * exit early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Migration
{
    using DryIocAttributes;
    using Serilog;
    using Spotlight.Common.Interface;
    using Spotlight.Common.Interface.Backends;
    using Spotlight.Common.Utils;
    using Spotlight.Common.Utils.Logging;

    [ExportEx(typeof(IStartupMigration))]
    public class MigrateFromGeneralSettingsToResources : IStartupMigration
    {
        private readonly IRegistry _registry;

        private readonly string _generalSettingsKey = Path.Combine(ProductDefinitions.RegKey, "GeneralSettings");
        private readonly string _resourcesKey = Path.Combine(ProductDefinitions.RegKey, "Resources");
        /// <summary>
        /// Names of the values to move; one that is missing from GeneralSettings is skipped with a
        /// verbose log.
        /// </summary>
        private readonly List<string> _valuesToMigrate = new List<string>
        {
            "Cache.License",
            "Cache.License.Version",
            "Cache.Device",
            "Cache.Profile",
            "Cache.Antivirus.AppStatus",
        };
        private readonly ILogger _logger = LoggerFactory.GetLogger<MigrateFromGeneralSettingsToResources>();

        public MigrateFromGeneralSettingsToResources(IRegistry registry)
        {
            _registry = registry;
        }

        public void Run()
        {
            if (!NeedsMigration)
            {
                _logger.Verbose("No cache settings migration needed");
                return;
            }

            _logger.Information("Migrating cache settings");
            // Each value is migrated on its own, so an exception for one value is logged and the
            // rest still proceed.
            _valuesToMigrate.ForEach(MigrateRegistryValue);
            _registry.ProtectKey(null, _resourcesKey);
        }

        private bool NeedsMigration => _valuesToMigrate.Any(value => _registry.ContainsValue(_generalSettingsKey, value));

        private void MigrateRegistryValue(string valueName)
        {
            try
            {
                if (!_registry.ContainsValue(_generalSettingsKey, valueName))
                {
                    _logger.Verbose("Cache setting {ValueName} does not exist", valueName);
                    return;
                }

                // GetValueKind carries the original registry type across, so a DWORD or binary
                // value keeps its kind in the new key; the empty string is only the default for
                // GetValue.
                if (!_registry.SetValue(_resourcesKey, valueName, _registry.GetValue(_generalSettingsKey, valueName, string.Empty), _registry.GetValueKind(_generalSettingsKey, valueName)))
                {
                    _logger.Error("Failed to migrate cache setting {ValueName}", valueName);
                }

                // A value whose delete fails stays under GeneralSettings, so NeedsMigration is
                // true again on the next start.
                if (!_registry.DeleteValue(_generalSettingsKey, valueName))
                {
                    _logger.Error("Failed to delete original cache setting for {ValueName}", valueName);
                }

                _logger.Debug("Successfully migrated cache setting {ValueName}", valueName);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unknown error migrating cache setting {ValueName}", valueName);
            }
        }
    }
}
