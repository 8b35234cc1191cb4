/*
 * Stores, reads and clears extracted migration settings. Get returns a nullable, so callers handle
 * absence.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
    internal interface IMigrationSettingsStorage
    {
        ExtractedSettings? Get();
        void Store(ExtractedSettings settings);
        void Clear();
    }
}
