/*
 * Picks which IAppInfoProvider implementation to hand out. The constructor only stores the five
 * injected services. Create reads the protection SDK flag and returns one of two providers. If the
 * SDK is not reported installed, it builds an AntivirusInfoProvider from four of the services.
 * Otherwise it builds an EndpointProtectionInfoProvider, which needs only the uninstall info.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    public class AntivirusInfoProviderFactory
    {
        private readonly IWindowsInfo _windowsInfo;
        private readonly IProcessAccess _processAccess;
        private readonly IClock _clock;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IUninstallInfo _uninstallInfo;

        public AntivirusInfoProviderFactory(
            IEndpointProtectionInfo endpointProtectionInfo, 
            IUninstallInfo uninstallInfo, 
            IWindowsInfo windowsInfo, 
            IProcessAccess processAccess, 
            IClock clock)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _uninstallInfo = uninstallInfo;
            _windowsInfo = windowsInfo;
            _processAccess = processAccess;
            _clock = clock;
        }

        [ExportEx]
        public IAppInfoProvider Create()
        {
            // The flag is read on every Create call, so calling Create again after the SDK is
            // installed or removed gives the other provider type. The endpoint-protection branch
            // gets only the uninstall info because its base class needs nothing else.
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return new AntivirusInfoProvider(_uninstallInfo, _windowsInfo, _processAccess, _clock);

            }

            return new EndpointProtectionInfoProvider(_uninstallInfo);
        }
    }
}
