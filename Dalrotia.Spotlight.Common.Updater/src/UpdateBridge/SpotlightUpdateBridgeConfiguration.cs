/*
 * Builds the update bridge request for the main product by collecting environment, registry,
 * framework, WebView2 and SHA-2 information into one SpotlightCommandParams. Every value is read
 * when GetParams runs, not when the object is constructed, so each request reflects the machine at
 * that moment. Version values pass through ToVersionString, which substitutes "N/A" when a version
 * is missing. Unlike the bootstrapper configuration, this class does not override IsEnabled.
 */
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Updater.Updater;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Common.Utils.Framework;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [ExportEx(typeof(IUpdateBridgeConfiguration))]
    internal sealed class SpotlightUpdateBridgeConfiguration : UpdateBridgeConfiguration
    {
        public const int SpotlightProductId = 2239;

        private readonly IUpdaterInfo _updaterInfo;
        private readonly IFrameworkVersionProvider _frameworkVersionProvider;
        private readonly IWebView2Info _webView2;
        private readonly ISha2Encryption _sha2Encryption;
        private readonly IEnvironment _environment;
        /// <summary>
        /// The registry is stored here as well as passed to the base class, because GetParams reads
        /// the download source and the migration flag directly.
        /// </summary>
        private readonly IRegistry _registry;

        public SpotlightUpdateBridgeConfiguration(IFrameworkVersionProvider frameworkVersionProvider,   IUpdaterInfo updaterInfo,
            IWebView2Info webView2, 
            ISha2Encryption sha2Encryption,
            IEnvironment environment,
            IRegistry registry) : base(registry)
        {
            _frameworkVersionProvider = frameworkVersionProvider;
            _webView2 = webView2;
            _sha2Encryption = sha2Encryption;
            _updaterInfo = updaterInfo;
            _environment = environment;
            _registry = registry;
        }

        protected override CommandParams GetParams()
        {
            // An absent DownloadSource registry value is sent as an empty string, not as "N/A"
            // like the version fields.
            return new SpotlightCommandParams
            {
                LicenseNumber = string.Empty,
                OsVersion = _environment.OsVersion.Version.ToString(3),
                ProductId = SpotlightProductId,
                ProductLanguage = GetProductLanguage(),
                ProductVersion = _updaterInfo.Version.ToVersionString(),
                DownloadSource = _registry.GetStringValue(ProductDefinitions.RegKey, "DownloadSource", string.Empty),
                DotNetInstalledVersion = _frameworkVersionProvider.GetInstalledVersion().ToVersionString(),
                DotNetCurrentVersion = _frameworkVersionProvider.GetCurrentVersion().ToVersionString(),
                WebView2Version = _webView2.GetVersion().ToVersionString(),
                IsSha2Supported = _sha2Encryption.IsSupported(),
                IsDalrotiaClientMigrationEnabled = IsDalrotiaClientMigrationEnabled(),
            };
        }

        /// <summary>
        /// Reads DalrotiaClientMigration from the Features subkey under the product key, and a
        /// missing value defaults to "False". Any text that bool.TryParse rejects, such as "1" or
        /// "yes", also yields false. Only "true" in any letter case, with optional surrounding
        /// whitespace, returns true.
        /// </summary>
        private bool IsDalrotiaClientMigrationEnabled()
        {
            return bool.TryParse(_registry.GetStringValue(Path.Combine(ProductDefinitions.RegKey, SettingsSections.Features.ToString()), "DalrotiaClientMigration", "False"), out var isEnabled)
                   && isEnabled;
        }
    }
}
