/*
 * Keeps extracted migration settings as one serialized JSON value in the global settings. Store
 * overwrites it, Get deserializes it back or yields null, and Clear deletes it, so a later Get
 * returns null until the next Store.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Core.Interface.Settings;
    using DryIocAttributes;
    using Newtonsoft.Json;
    using Serilog;

    [ExportEx(typeof(IMigrationSettingsStorage))]
    public class MigrationSettingsStorage : IMigrationSettingsStorage
    {
        /// <summary>
        /// Stored as one JSON string under a single key in the installer-configuration settings.
        /// </summary>
        private const SettingsSections Section = SettingsSections.InstallerConfiguration;
        /// <summary>
        /// Get, Store and Clear all use this one key, so renaming it leaves any previously stored
        /// value unreachable.
        /// </summary>
        private const string Key = "ExtractedSettings";
        private readonly IGlobalSettings _settings;
        private readonly ILogger _logger = LoggerFactory.GetLogger<MigrationSettingsStorage>(Component.FileSystem);

        public MigrationSettingsStorage(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public ExtractedSettings? Get()
        {
            // Missing or empty stored text means nothing was extracted and gives null. JSON
            // lacking a required field throws.
            var encodedJson = _settings.Read<string>(Section, Key, null);
            if (string.IsNullOrEmpty(encodedJson))
            {
                return null;
            }

            // Stored text "null" also deserializes to null here.
            return JsonConvert.DeserializeObject<ExtractedSettings>(encodedJson);
        }

        public void Store(ExtractedSettings settings)
        {
            // A null argument is written as the text "null", which Get reads back as null.
            var encodedJson = JsonConvert.SerializeObject(settings);
            _settings.Write(Section, Key, encodedJson);
            _logger.Debug(
                "Saved settings. Sections: {Section}. Key: {Key}. Data: {Data}", Section, Key, encodedJson);
        }

        public void Clear()
        {
            // Nothing is reset in memory; the next Get simply finds no stored text.
            _settings.Delete(Section, Key);
        }
    }
}
