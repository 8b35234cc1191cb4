using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    [ExportEx(typeof(IAppInfoProvider))]
    public class VpnInfoProvider : AppInfoProviderBase
    {
        protected override string Prototype { get; } = "vpn";

        /// <summary>
        /// Any display name that starts with Dalrotia and ends with VPN matches.
        /// </summary>
        protected override UninstallKeyDetectionInfo DetectionInfo { get; } =
            new UninstallKeyDetectionInfo("DisplayName", new Regex(@"^Dalrotia.*VPN$"));

        public VpnInfoProvider(IUninstallInfo uninstallInfo) : base(uninstallInfo)
        {}
    }
}
