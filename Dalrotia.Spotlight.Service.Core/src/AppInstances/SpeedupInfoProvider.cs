/*
 * Exported IAppInfoProvider reporting the prototype "speedup". Its display-name pattern is
 * anchored at both ends, so only that exact name is detected; a version suffix makes GetInfo
 * return none.
 */
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    [ExportEx(typeof(IAppInfoProvider))]
    public class SpeedupInfoProvider : AppInfoProviderBase
    {
        protected override string Prototype { get; } = "speedup";

        protected override UninstallKeyDetectionInfo DetectionInfo { get; } =
            new UninstallKeyDetectionInfo("DisplayName", new Regex(@"^Dalrotia System Speedup$"));

        public SpeedupInfoProvider(IUninstallInfo uninstallInfo) : base(uninstallInfo)
        {}
    }
}
