using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [ExportEx(typeof(IUpdateBridgeConfiguration))]
    internal sealed class BootstrapperUpdateBridgeConfiguration : UpdateBridgeConfiguration
    {
        public const int BootstrapperProductId = 2241;

        private readonly IEnvironment _environment;
        private readonly IReadOnlyGlobalSettings _settings;
        private readonly IVersionExtractor _versionExtractor;

        public BootstrapperUpdateBridgeConfiguration(IEnvironment environment,
            IRegistry registry,
            IVersionExtractor versionExtractor,
            IReadOnlyGlobalSettings settings) : base(registry)
        {
            _environment = environment;
            _settings = settings;
            _versionExtractor = versionExtractor;
        }

        /// <summary>
        /// Reads FallbackUpdaterSupport from the General section, and a missing value counts as
        /// enabled.
        /// </summary>
        public override bool IsEnabled => _settings.Read(SettingsSections.General, "FallbackUpdaterSupport", true);

        protected override CommandParams GetParams()
        {
            // LicenseNumber is sent empty. OsVersion keeps three components, major.minor.build, so
            // the revision number is dropped.
            return new BootstrapperCommandParams
            {
                LicenseNumber = string.Empty,
                OsVersion = _environment.OsVersion.Version.ToString(3),
                ProductId = BootstrapperProductId,
                ProductLanguage = GetProductLanguage(),
                ProductVersion = GetProductVersion(),
            };
        }

        private string GetProductVersion()
        {
            var defaultVersion = new System.Version(1, 0, 36, 0);
            return _versionExtractor
                .GetVersion(Path.Combine(ProductDefinitions.FallbackUpdaterFolder, ProductDefinitions.FallbackUpdaterFileName))
                .ValueOr(defaultVersion)
                .ToVersionString();
        }
    }
}
