/*
 * Reads the main license from the license provider and holds unless that license is pro while
 * being neither fallback-free nor trial.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions
{
    [Export(typeof(IFreeOrTrialLicenseCondition))]
    internal sealed class FreeOrTrialLicenseCondition : IFreeOrTrialLicenseCondition
    {
        private readonly ILicenseProvider _licenseProvider;

        public FreeOrTrialLicenseCondition(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public bool IsMet()
        {
            LicenseInformation licenseInformation = _licenseProvider.GetMainLicense();
            // This equals not (pro and not fallback-free and not trial), so a pro trial or a pro
            // fallback-free license still passes.
            return !licenseInformation.IsPro() || licenseInformation.IsFallbackFree() || licenseInformation.IsTrial();
        }
    }
}
