/*
 * Adds the installed SDK's product name, product version and file version to the telemetry
 * properties, or adds no properties when no version is available.
 */
#region

using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using DryIocAttributes;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    internal class OpswatSdkVersionPropertiesProvider : IDynamicPropertiesProvider
    {
        /// <summary>
        /// Lazy, so the client is resolved on the first GetProperties call rather than when this
        /// provider is built.
        /// </summary>
        private readonly Lazy<ISwuSpotlightClient> _swuClient;

        public OpswatSdkVersionPropertiesProvider(Lazy<ISwuSpotlightClient> swuClient)
        {
            _swuClient = swuClient;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            // Each call asks for the version again; this class caches nothing.
            return _swuClient.Value.GetSdkVersion()
                .Match(
                    version => new Dictionary<string, object>
                    {
                        { "opswat_sdk_product", version.ProductName },
                        { "opswat_sdk_product_version", version.ProductVersion },
                        { "opswat_sdk_file_version", version.FileVersion }
                    },
                    () => new Dictionary<string, object>());
        }
    }
}
