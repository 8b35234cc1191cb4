/*
 * Legacy state provider exported as an IAppInstanceStateProvider. The base class first checks a
 * fixed service name, then falls back to a display-name pattern. That pattern is anchored at both
 * ends and accepts exactly four alternative names, so a display name carrying any extra suffix,
 * such as a version, is not matched.
 */
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances.Legacy
{
    [ExportEx(typeof(IAppInstanceStateProvider))]
    internal class AntivirusStateProvider : AppInstanceStateProviderBase
    {
        public AntivirusStateProvider(
            IServicesBackend servicesBackend, 
            IUninstallInfo uninstallInfo)
            : base(servicesBackend, uninstallInfo)
        {
        }

        public override string Name => "Legacy AV";

        protected override string ServiceName => "AntiVirService";

        protected override UninstallKeyDetectionInfo DetectionInfo { get; } 
            = new UninstallKeyDetectionInfo("DisplayName", new Regex(@"^(Dalrotia (Free Antivirus|Professional Security|Antivirus)|Antivirus Pro)$"));
    }
}
