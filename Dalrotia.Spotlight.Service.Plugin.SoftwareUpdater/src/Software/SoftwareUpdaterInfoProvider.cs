/*
 * Describes the updater as an app instance to the base provider. Its info pairs the fixed
 * prototype "updater" with the full Spotlight version, and detection matches the DisplayName value
 * of uninstall entries against a fixed pattern.
 */
using System.Text.RegularExpressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using Dalrotia.Spotlight.Service.Core.AppInstances;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    [ExportEx(typeof(IAppInfoProvider), IfAlreadyExported.AppendNotKeyed)]
    public class SoftwareUpdaterInfoProvider : AppInfoProviderBase
    {
        private readonly ISpotlightVersion _spotlightVersion;

        public SoftwareUpdaterInfoProvider(IUninstallInfo uninstallInfo, ISpotlightVersion spotlightVersion)
            : base(uninstallInfo)
        {
            _spotlightVersion = spotlightVersion;
        }

        protected override string Prototype => "updater";

        /// <summary>
        /// Always yields a value, whether or not an uninstall entry was detected.
        /// </summary>
        public override Maybe<AppInfo> GetInfo() => new AppInfo(Prototype, _spotlightVersion.ToFullVersion());

        protected override UninstallKeyDetectionInfo DetectionInfo => new UninstallKeyDetectionInfo(
            "DisplayName",
            new Regex("Dalrotia Software Updater"));
    }
}
