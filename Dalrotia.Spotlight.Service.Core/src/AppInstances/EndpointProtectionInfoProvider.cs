/*
 * Reports the protection SDK under the prototype "antivirus". It detects the SDK by a display-name
 * pattern anchored only at the start, so a name with any trailing text after the prefix, such as a
 * version, still matches.
 */
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Utils.Uninstall;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    public class EndpointProtectionInfoProvider : AppInfoProviderBase
    {
        protected override string Prototype { get; } = "antivirus";

        protected override UninstallKeyDetectionInfo DetectionInfo { get; }
            = new UninstallKeyDetectionInfo("DisplayName",
                new Regex(@"^Endpoint Protection SDK"));

        public EndpointProtectionInfoProvider(IUninstallInfo uninstallInfo) : base(uninstallInfo)
        {
        }
    }
}
