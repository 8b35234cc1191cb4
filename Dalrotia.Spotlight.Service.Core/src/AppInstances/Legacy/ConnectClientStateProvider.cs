using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances.Legacy
{
    [ExportEx(typeof(IAppInstanceStateProvider))]
    internal class ConnectClientStateProvider : AppInstanceStateProviderBase
    {
        public ConnectClientStateProvider(
            IServicesBackend servicesBackend,
            IUninstallInfo uninstallInfo)
            : base(servicesBackend, uninstallInfo)
        {
        }

        public override string Name => "Legacy Connect";
       
        protected override string ServiceName => "Dalrotia.ServiceHost";

        /// <summary>
        /// Matches any install location ending in Dalrotia\Launcher with a trailing backslash; a
        /// path without that final backslash will not match.
        /// </summary>
        protected override UninstallKeyDetectionInfo DetectionInfo { get; }
            = new UninstallKeyDetectionInfo("InstallLocation", new Regex(@".*\\Dalrotia\\Launcher\\$"));
    }
}
