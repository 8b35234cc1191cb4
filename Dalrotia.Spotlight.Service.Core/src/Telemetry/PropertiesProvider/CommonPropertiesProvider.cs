/*
 * Builds the static telemetry properties once, on first use, and returns the same cached
 * dictionary after that. The properties cover the OS name, version, platform and UI language, the
 * product version, the product and Windows install dates, the download source, the .NET Framework
 * version, and the rendering engine when an Internet Explorer version is known.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Common.Utils.Framework;
using DryIocAttributes;


namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IStaticPropertiesProvider))]
    public class CommonPropertiesProvider : IStaticPropertiesProvider
    {
        private readonly IInternetExplorerInfo _internetExplorerInfo;
        private readonly IFrameworkVersionProvider _frameworkVersionProvider;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        /// <summary>
        /// Built by CreateProperties on the first GetProperties call. Values read then, such as
        /// dates and versions, are not refreshed for the life of this instance.
        /// </summary>
        private readonly Lazy<IReadOnlyDictionary<string, object>> _properties;
        private readonly IDownloadSource _downloadSource;
        private readonly IOsInstallationDate _osInstallationDate;
        private readonly IEnvironment _environment;

        public CommonPropertiesProvider(
            IInternetExplorerInfo internetExplorerInfo,
            IFrameworkVersionProvider frameworkVersionProvider,
            ISpotlightInstallationDate spotlightInstallationDate,
            IDownloadSource downloadSource,
            IOsInstallationDate osInstallationDate,
            IEnvironment environment)
        {
            _internetExplorerInfo = internetExplorerInfo;
            _frameworkVersionProvider = frameworkVersionProvider;
            _spotlightInstallationDate = spotlightInstallationDate;
            _downloadSource = downloadSource;
            _osInstallationDate = osInstallationDate;
            _environment = environment;
            _properties = new Lazy<IReadOnlyDictionary<string, object>>(CreateProperties);
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            return _properties.Value;
        }

        private IReadOnlyDictionary<string, object> CreateProperties()
        {
            // Dates are lifted to DateTime? so that a missing install date is stored as null
            // instead of DateTime's default value. ToString(3) keeps major, minor and build, for
            // example 10.0.19045.
            var properties = new Dictionary<string, object>
            {
                // Standard Mixpanel Properties; effect nearly all reports: https://help.mixpanel.com/hc/en-us/articles/115004680663-iOS-Library#initialize-the-library
                ["$os"] = "Windows",
                ["$os_version"] = _environment.OsVersion.Version.ToString(3),
                // standard Mixpanel User Agent prop: https://help.mixpanel.com/hc/en-us/articles/360051809731-Parsing-Rules-for-Mixpanel-User-Agent-Data
                ["OS Language"] = CultureInfo.InstalledUICulture.Name,

                /* New props start here */
                ["Os Platform"] = _environment.OsPlatform.ToString().ToLowerInvariant(),
                ["Spotlight Version"] = ProductDefinitions.Version,
                ["Spotlight Installation Date"] = _spotlightInstallationDate.Value.Select(d => (DateTime?) d).ValueOrDefault(),
                ["Download Source"] = _downloadSource.Value,
                [".NET Framework Version"] = _frameworkVersionProvider.GetInstalledVersion(),
                ["Windows Install Date"] = _osInstallationDate.Value.Select(d=>(DateTime?) d).ValueOrDefault()
            };

            // The engine property is added only when a major version is returned. For example, a
            // major version of 11 gives "IE 11".
            if (_internetExplorerInfo.GetMajorVersion() is {} major)
            {
                properties["Spotlight Rendering Engine"] = "IE " + major;
            }

            return properties;
        }
    }
}
