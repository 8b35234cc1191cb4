/*
 * Works out whether the antivirus feature is available and exposes that to the container as
 * IAntivirusFeature. The answer is computed once, the first time IsAvailable is read, from the
 * installer service's status. If no status comes back, it falls back to probing for the protection
 * SDK or the scan component.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus
{
    [ExportEx(typeof(IAntivirusFeature))]
    internal class AntivirusFeature : IAntivirusFeature
    {
        private readonly IEndpointProtectionInstallerServiceClient _installerService;
        private readonly IScanUtils _scanUtils;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        /// <summary>
        /// Defers CheckAvailability until IsAvailable is first read, then keeps that result for the
        /// lifetime of this instance.
        /// </summary>
        private readonly Lazy<bool> _isAvailable;

        public AntivirusFeature(
            IEndpointProtectionInstallerServiceClient installerService,
            IScanUtils scanUtils,
            IEndpointProtectionInfo endpointProtectionInfo)
        {
            _installerService = installerService;
            _scanUtils = scanUtils;
            _endpointProtectionInfo = endpointProtectionInfo;
            _isAvailable = new Lazy<bool>(CheckAvailability);
        }

        public bool IsAvailable => _isAvailable.Value;

        /// <summary>
        /// Returns true if installed
        /// </summary>
        private bool CheckAvailability()
        {
            var installationStatus = _installerService.GetStatus();

            // fallback: use sdk check to prevent lockout on installation issues
            if (installationStatus is not { Status: not null })
            {
                // Reached when GetStatus returns null or its Status is null; an install reported
                // by either source counts as available.
                return _endpointProtectionInfo.IsProtectionSdkInstalled
                            || _scanUtils.IsAvScanInstalled();
            }

            // Any non-null status other than Installed yields false, and the fallback checks are
            // not consulted.
            return installationStatus.Status == InstallationStatus.Installed;
        }
    }
}
