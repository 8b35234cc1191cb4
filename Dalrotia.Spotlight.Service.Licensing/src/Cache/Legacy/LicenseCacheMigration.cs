/*
 * Moves license data from the old License settings keys into the license caching pipeline at
 * startup. Run tries the version 1 reader first and then the version 2 reader. Each reader turns
 * the stored blob into LicenseMapping entries, taking their service ids from the app list stored
 * with it. The filtered mappings seed the pipeline only when it holds no value, and then both old
 * keys are deleted. Failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Licensing.Cache.Legacy
{
    [ExportEx(typeof(IStartupMigration))]
    internal class LicenseCacheMigration : IStartupMigration
    {
        const SettingsSections SettingsSection = SettingsSections.License;
        const string Key = "Cache.License"; // old key
        const string VersionKey = Key + ".Version"; // old key
        private readonly IGlobalSettings _settings;
        private readonly ILicenseIdCorrector _licenseIdCorrector;
        private readonly ICachingPipeline<LicenseMappingContainer> _cachingPipeline;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseCacheMigration>();

        public LicenseCacheMigration(IGlobalSettings settings, ILicenseIdCorrector licenseIdCorrector, ICachingPipeline<LicenseMappingContainer> cachingPipeline)
        {
            _settings = settings;
            _licenseIdCorrector = licenseIdCorrector;
            _cachingPipeline = cachingPipeline;
        }

        public void Run()
        {
            try
            {
                // A missing version key reads as "1", so the V1 reader is tried first. Any other
                // version, or a blob that does not read as V1 data, falls through to ReadVersion2.
                var mappings = this.ReadVersion1() ?? this.ReadVersion2();
                if (mappings == null)
                {
                    // Nothing is stored under either format, so this returns before the deletes
                    // and leaves the settings untouched.
                    return;
                }

                // Drops null mappings, mappings without a license id and mappings with no service
                // ids, such as a license whose app could not be resolved. The filter is lazy and
                // only runs inside the callback.
                mappings = mappings.Where(mapping => mapping?.License?.LicenseId != null && mapping.ServiceIds?.Any() == true);

                _cachingPipeline.GetOrUpdate(LicenseCacheKey.Instance, staleMappings =>
                {
                    // The migrated data is used only when the pipeline has no value for
                    // LicenseCacheKey.Instance. If a value is already there, the callback returns
                    // Maybe.None.
                    if (staleMappings.HasValue() == false)
                    {
                        return new LicenseMappingContainer()
                        {
                            Mappings = mappings.ToArray(), // make sure mappings was evaluated
                            ExpiresIn = TimeSpan.MinValue // expired immediately
                        }.AsMaybe();
                    }
                    else
                    {
                        return Maybe.None;
                    }
                });
                // The old keys are deleted only after GetOrUpdate returns, so a failure there
                // keeps them for the next run.
                _settings.Delete(SettingsSection, Key);
                _settings.Delete(SettingsSection, VersionKey);
                _logger.Information("License migration completed");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to migrate license cache");
                throw;
            }
        }

        protected static long Offset { get; } = new DateTime(2020, 1, 1).ToFileTimeUtc();

        private IEnumerable<LicenseMapping> ReadVersion2()
        {
            var data = _settings.Read<RegistryLicenseStorageDataV2>(SettingsSection, Key).ValueOrDefault();

            if (data == null)
            {
                return null;
            }

            var appServicesProvider = new CachedAppServicesProvider(data.Apps);
            var mappings = data.Licenses.Select(lic => new LicenseMapping(lic.ProfileMailAddress, lic.License, appServicesProvider.GetServiceIds(lic.License?.App?.Id))).ToArray();

            _logger.Verbose("Read V2 license count: {LicenseCount}", mappings.Length);
            return mappings;
        }

        /// <summary>
        /// Reads the V1 layout only when the version key is absent or "1". V1 licenses are JSON:API
        /// resources and pass through the license id corrector before mapping. They carry no mail
        /// address, so String.Empty is used.
        /// </summary>
        private IEnumerable<LicenseMapping> ReadVersion1()
        {
            if (_settings.Read(SettingsSection, VersionKey, "1") != "1")
            {
                return null;
            }

            var data = _settings.Read<RegistryLicenseStorageDataV1>(SettingsSection, Key).ValueOrDefault();

            if (data == null)
            {
                return null;
            }

            var appServicesProvider = new CachedAppServicesProvider(data.Apps);
            var mappings = _licenseIdCorrector.CorrectLicenseId(data.Licenses).Select(lic => new LicenseMapping(String.Empty, lic?.Attributes, appServicesProvider.GetServiceIds(lic?.Attributes?.App?.Id))).ToArray();

            _logger.Verbose("Read V1 license count: {LicenseCount}", mappings.Count());
            return mappings;
        }

        private class CachedAppServicesProvider
        {
            private readonly ICollection<Resource<App>> _apps;

            public CachedAppServicesProvider(ICollection<Resource<App>> apps)
            {
                _apps = apps;
            }

            public string[] GetServiceIds(string appId)
            {
                return GetServiceIds(appId, 0);
            }

            /// <summary>
            /// A native app yields its own Service, or nothing if that is blank. Any other app is
            /// expanded through its "apps" relationships. The depth check comes after the native
            /// check, so native apps are still found at level 2. For example, suite (0) → bundle
            /// (1) → native app (2) yields that app's service, while a non-native app at level 2
            /// yields nothing.
            /// </summary>
            private string[] GetServiceIds(string appId, int nestedLevel)
            {
                var app = GetApp(appId);
                if (app == null)
                {
                    return Array.Empty<string>();
                }

                if (app.Attributes.Type == AppType.Native)
                {
                    return string.IsNullOrWhiteSpace(app.Attributes.Service) ? Array.Empty<string>() : new[] { app.Attributes.Service };
                }

                var appRelationships = app.GetRelationships("apps")?.Data;
                if (appRelationships == null || nestedLevel > 1)
                {
                    return Array.Empty<string>();
                }

                return appRelationships.SelectMany(relationship => GetServiceIds(relationship.Id, nestedLevel + 1)).ToArray();
            }

            /// <summary>
            /// Skips entries with null attributes so callers can read app.Attributes. A null list
            /// or an unknown id gives null, which GetServiceIds turns into an empty array.
            /// </summary>
            private Resource<App> GetApp(string id)
            {
                return _apps?.Where(app => app?.Attributes != null).FirstOrDefault(app => app.Id == id);
            }
        }
    }
}
