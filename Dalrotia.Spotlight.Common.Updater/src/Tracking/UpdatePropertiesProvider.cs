/*
 * Supplies the property sets attached to update telemetry. The fixed set covers the OS, language,
 * platform, product version, installation date, download source and .NET Framework version. It is
 * built once, on the first GetProperties call, and reused afterwards. GetAdditionalProperties
 * builds a new dictionary per call from the component ID, the installed version and the version
 * read from the update file. For the spotlight component it also records whether that version was
 * already attempted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Framework;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Tracking
{
    [ExportEx(typeof(IUpdatePropertiesProvider))]
    [ExportEx(typeof(IStaticPropertiesProvider))]
    internal class UpdatePropertiesProvider : IUpdatePropertiesProvider, IStaticPropertiesProvider
    {
        private readonly IFrameworkVersionProvider _frameworkVersionProvider;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly IDownloadSource           _downloadSource;
        private readonly IVersionExtractor         _versionExtractor;
        private readonly IEnvironment              _environment;
        
        /// <summary>
        /// Lazy defers querying the providers until the first GetProperties call and keeps that
        /// result for the life of this instance.
        /// </summary>
        private readonly Lazy<IReadOnlyDictionary<string, object>> _properties;
        private readonly IRegistry                                 _registry;

        public UpdatePropertiesProvider(IFrameworkVersionProvider  frameworkVersionProvider,
                                        ISpotlightInstallationDate spotlightInstallationDate,
                                        IDownloadSource            downloadSource,
                                        IVersionExtractor          versionExtractor,
                                        IEnvironment               environment,
                                        IRegistry                  registry
        )
        {
            _frameworkVersionProvider = frameworkVersionProvider;
            _spotlightInstallationDate = spotlightInstallationDate;
            _downloadSource = downloadSource;
            _versionExtractor = versionExtractor;
            _environment = environment;
            _properties = new Lazy<IReadOnlyDictionary<string, object>>(CreateProperties);
            _registry = registry;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties() => _properties.Value;

        public IReadOnlyDictionary<string, object> GetAdditionalProperties(FileInfo updateFileInfo,
                                                                           string currentVersion,
                                                                           string componentId)
        {
            var properties = new Dictionary<string, object>
            {
                {"Component ID", componentId}
            };

            // Omitted when null or empty rather than stored as an empty value.
            if (!string.IsNullOrEmpty(currentVersion))
                properties.Add("Original version", currentVersion);

            var version = _versionExtractor.GetVersion(updateFileInfo).ToVersionString();
            // When no version can be read from the update file, neither Update version nor Retry
            // is added.
            if (!string.IsNullOrEmpty(version))
            {
                properties.Add("Update version", version);

                if (componentId == "spotlight")
                {
                    var attemptedVersion = _registry.GetValue($@"{ProductDefinitions.RegKey}\Update",
                                                              "AttemptedUpdateVersion",
                                                              string.Empty);
                    // True only when the registry's AttemptedUpdateVersion equals this version
                    // exactly (ordinal, case-sensitive). Example: update 5.1.0 with a stored 5.1.0
                    // gives true, while a missing value reads as the empty default and gives
                    // false.
                    properties.Add("Retry", version.Equals(attemptedVersion));
                }
            }

            return properties;
        }

        private IReadOnlyDictionary<string, object> CreateProperties() =>
            new Dictionary<string, object>
            {
                {"$os", "Windows"},
                {"$os_version", _environment.OsVersion.Version.ToString(3)},
                {"OS Language", CultureInfo.InstalledUICulture.Name},
                {"Os Platform", _environment.OsPlatform.ToString().ToLowerInvariant()},
                {"Spotlight Version", ProductDefinitions.Version},
                {"Spotlight Installation Date", _spotlightInstallationDate.Value.Select(d => (DateTime?) d).ValueOrDefault()},
                {"Download Source", _downloadSource.Value},
                {".NET Framework Version", _frameworkVersionProvider.GetInstalledVersion()}
            };
    }
}
