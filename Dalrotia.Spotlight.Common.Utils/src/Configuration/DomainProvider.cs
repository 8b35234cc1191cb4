/*
 * Works out the host names used for backend calls, package downloads and updates. Each property
 * reads the "Backend" setting on every access, passing "PROD" as the default, and looks the result
 * up in its own table. A missing key falls back to that table's production entry. For downloads
 * and updates, the download source overrides the setting: a beta source wins over a public-beta
 * one, and either replaces the configured environment. Nothing is cached, so a settings change
 * takes effect on the next read.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Configuration
{
    [ExportEx(typeof(IDomainProvider))]
    internal sealed class DomainProvider : IDomainProvider
    {
        private const string ProductionEnvironment = "PROD";
        private const string AcceptanceEnvironment = "ACC";
        private const string DevelopmentEnvironment = "DEV";
        private const string TestingEnvironment = "TEST";
        private const string BetaEnvironment = "BETA";
        private const string PublicBetaEnvironment = "PUBLIC_BETA";

        private readonly IDownloadSource _downloadSource;
        private readonly IReadOnlyGlobalSettings _settings;

        /// <summary>
        /// Keys use the default case-sensitive comparer, so a setting of "prod" finds no entry and
        /// falls back to the production host.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _backendDomainMapping = new Dictionary<string, string>
        {
            { ProductionEnvironment, "my.backend.example" },
            { AcceptanceEnvironment, "acc.backend.example" },
            { DevelopmentEnvironment, "dev.backend.example" },
            { TestingEnvironment, "test.backend.example" }
        };

        /// <summary>
        /// This table has no DEV or TEST entries, so those Backend settings get the production
        /// download host.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _downloadDomainMapping = new Dictionary<string, string>
        {
            { ProductionEnvironment, "package.downloads.example" },
            { AcceptanceEnvironment, "fakeserver.build.example" },
            { BetaEnvironment, "beta.downloads.example" },
            { PublicBetaEnvironment, "public-beta.downloads.example" }
        };

        private readonly IReadOnlyDictionary<string, string> _updateDomainMapping = new Dictionary<string, string>
        {
            { ProductionEnvironment, "download.downloads.example" },
            { AcceptanceEnvironment, "fakeserver.build.example" },
            { BetaEnvironment, "beta.downloads.example" },
            { PublicBetaEnvironment, "public-beta.downloads.example" }
        };

        public DomainProvider(IDownloadSource downloadSource, IReadOnlyGlobalSettings settings)
        {
            _downloadSource = downloadSource;
            _settings = settings;
        }

        public string BackendDomain
        {
            get
            {
                string environment = _settings.Read<string>(SettingsSections.None, "Backend", ProductionEnvironment);
                // Example: a Backend value of "BETA" is not in this table, so the production
                // backend host is returned.
                return _backendDomainMapping.GetValueOrDefault(environment, _backendDomainMapping[ProductionEnvironment]);
            }
        }

        public string DownloadDomain
        {
            get
            {
                string environment = _settings.Read<string>(SettingsSections.None, "Backend", ProductionEnvironment);
                // Beta is checked first, so a source that reports both flags is treated as beta.
                if (_downloadSource.IsBeta)
                {
                    environment = BetaEnvironment;
                }
                else if (_downloadSource.IsPublicBeta)
                {
                    environment = PublicBetaEnvironment;
                }

                return _downloadDomainMapping.GetValueOrDefault(environment, _downloadDomainMapping[ProductionEnvironment]);
            }
        }

        public string UpdateDomain
        {
            get
            {
                // Same selection as DownloadDomain, but looked up in the update table, whose
                // production host differs.
                string environment = _settings.Read<string>(SettingsSections.None, "Backend", ProductionEnvironment);
                if (_downloadSource.IsBeta)
                {
                    environment = BetaEnvironment;
                }
                else if (_downloadSource.IsPublicBeta)
                {
                    environment = PublicBetaEnvironment;
                }

                return _updateDomainMapping.GetValueOrDefault(environment, _updateDomainMapping[ProductionEnvironment]);
            }
        }
    }
}
