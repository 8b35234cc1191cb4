using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    [ExportEx(typeof(IAppInfoProvider))]
    public class SpotlightInfoProvider : AppInfoProviderBase
    {
        protected override string Prototype { get; } = "spotlight";

        /// <summary>
        /// Matches on an install location that ends in Dalrotia\Security with a trailing backslash.
        /// </summary>
        protected override UninstallKeyDetectionInfo DetectionInfo { get; } =
            new UninstallKeyDetectionInfo("InstallLocation", new Regex(@".*\\Dalrotia\\Security\\$"));

        public SpotlightInfoProvider(IUninstallInfo uninstallInfo) : base(uninstallInfo)
        {}
    }
}
