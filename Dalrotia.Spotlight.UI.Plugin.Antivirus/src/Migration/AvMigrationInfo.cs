/*
 * Tells whether the antivirus migration happened within the last 30 days. It reads a timestamp
 * value from the Migration subkey of the product registry key through the registry service. A
 * failed request, a missing value, or data that is not a DateTime all give false. Otherwise it
 * compares the value with the injected clock's UTC time.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Migration
{
    [ExportEx(typeof(IAvMigrationInfo))]
    public class AvMigrationInfo : IAvMigrationInfo
    {
        private const string AvMigrationTimestampValueName = "AvMigrationTimestamp";
        private readonly IRegistryServiceClient _registryService;
        private readonly IClock _clock;
        private readonly string _migrationRegistryPath = $"{ProductDefinitions.RegKey}\\Migration";
        private readonly TimeSpan _recentMigrationInterval = TimeSpan.FromDays(30);

        public AvMigrationInfo(IRegistryServiceClient registryService, IClock clock)
        {
            _registryService = registryService;
            _clock = clock;
        }

        public bool WasMigratedRecently()
        {
            var registryValueArgs = new RegistryValueArgs
            {
                Key = _migrationRegistryPath,
                ValueName = AvMigrationTimestampValueName
            };
            RegistryGetValueResponse response = _registryService.GetValue(registryValueArgs);

            if (response.Response != EResponse.Success || !response.ContainsValue || !(response.Data is DateTime lastMigrationTimestamp))
                return false;

            // The comparison is strict: 29 days ago gives true, exactly 30 days gives false. A
            // timestamp in the future gives a negative span and so also true.
            return _clock.UtcNow - lastMigrationTimestamp < _recentMigrationInterval;
        }
    }
}
