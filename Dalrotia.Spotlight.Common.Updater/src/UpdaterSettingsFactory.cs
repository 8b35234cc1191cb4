/*
 * Supplies read-only global settings stored in the registry under the product key, and exposes
 * them to the container through the exported GetGlobal method.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater
{
    /// <summary>
    /// Factory for global settings.
    /// </summary>
    internal class UpdaterSettingsFactory
    {
        private readonly Lazy<IReadOnlyGlobalSettings> _globalSettings;
     
        public UpdaterSettingsFactory(IRegistry registry)
        {
            // The settings object is built on the first GetGlobal call, and later calls return
            // that same instance.
            _globalSettings = new Lazy<IReadOnlyGlobalSettings>(
                () => new global::Dalrotia.Spotlight.Common.Utils.Settings.Settings(
                    new DirectAccessRegistryStorage(registry, ProductDefinitions.RegKey)));
        }
        
        [ExportEx(typeof(IReadOnlyGlobalSettings))]
        public IReadOnlyGlobalSettings GetGlobal() => _globalSettings.Value;
    }
}
