/*
 * Rewrites antivirus license entries in place before they are used. When the protection SDK is
 * absent, a subscription antivirus license is turned into a fixed standard-app entry if the legacy
 * product info reports one of the listed product ids. Afterwards, every license that IsAvPro
 * accepts is relabelled, whatever the SDK state.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Dalrotia.Acp.Resources.ConnectClient;
    using Dalrotia.Acp.Resources.ConnectServices;
    using DryIocAttributes;
    using Functional;
    using Spotlight.Common.Interface;
    using Spotlight.Common.Interface.Connect;
    using Spotlight.Service.ConnectServicesClient.Resources.Antivirus;

    [ExportEx(typeof(IAvLicensePatcher))]
    internal sealed class AvLicensePatcher : IAvLicensePatcher
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ILegacyAvProductInfoProvider _legacyAvProductInfoProvider;
        /// <summary>
        /// Product ids that trigger the legacy rewrite in HandleLegacyAndB2BAsync.
        /// </summary>
        private readonly int[] _legacyAvProductIds = { 150, 210 };

        public AvLicensePatcher(IEndpointProtectionInfo endpointProtectionInfo, ILegacyAvProductInfoProvider legacyAvProductInfoProvider)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _legacyAvProductInfoProvider = legacyAvProductInfoProvider;
        }

        public async Task PatchAsync(ICollection<LicenseInformation> licenses)
        {
            // The legacy rewrite runs before the AvPro relabelling, so a rewritten license is
            // still checked by IsAvPro afterwards.
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                await HandleLegacyAndB2BAsync(licenses);
            }

            PatchAvPro(licenses);
        }

        private static void PatchAvPro(IEnumerable<LicenseInformation> licenses)
        {
            foreach (var avProLicense in licenses.Where(l => l.IsAvPro()))
            {
                avProLicense.App.DisplayText = "Antivirus Pro";
            }
        }

        private async Task HandleLegacyAndB2BAsync(IEnumerable<LicenseInformation> licenses)
        {
            // Only the first antivirus subscription license is considered; any further matches
            // stay untouched.
            var antivirusLicense = licenses.FirstOrDefault(l => l.App.Prototype == "antivirus" && l.Type == LicenseType.Subscription);
            if (antivirusLicense == null)
            {
                return;
            }

            // Missing product info falls back to id 0, which is not in the list, so the license is
            // left as it is.
            var (productId, _) = (await _legacyAvProductInfoProvider.GetProductInfoAsync())
                .ValueOrDefault((0, (bool?)null));
            if (!_legacyAvProductIds.Contains(productId))
            {
                return;
            }

            // These changes land on the object held in the caller's collection, so the caller sees
            // the rewritten license without any return value.
            antivirusLicense.Type = LicenseType.Unknown;
            antivirusLicense.Expired = false;
            antivirusLicense.Subscription = "1";
            antivirusLicense.SubscriptionType = string.Empty;
            antivirusLicense.App.Id = "avoe0";
            antivirusLicense.App.Upgradeable = false;
            antivirusLicense.App.UpgradeText = string.Empty;
            antivirusLicense.App.AppType = AppType.StandardApp;
        }
    }
}
