/*
 * Legacy state provider for the updater. The base class checks its service name first, then a
 * display-name pattern. The pattern has no anchors, so the phrase matches anywhere inside a longer
 * display name, for example one with a prefix or a version suffix.
 */
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances.Legacy
{
    [ExportEx(typeof(IAppInstanceStateProvider))]
    internal class SoftwareUpdaterStateProvider : AppInstanceStateProviderBase
    {
        public SoftwareUpdaterStateProvider(
            IServicesBackend servicesBackend,
            IUninstallInfo uninstallInfo)
            : base(servicesBackend, uninstallInfo)
        {
        }

        public override string Name => "Legacy SWU";

        protected override string ServiceName => "DalrotiaUpdaterService";

        protected override UninstallKeyDetectionInfo DetectionInfo { get; } = 
            new UninstallKeyDetectionInfo("DisplayName", new Regex(@"Dalrotia Software Updater"));
    }
}
