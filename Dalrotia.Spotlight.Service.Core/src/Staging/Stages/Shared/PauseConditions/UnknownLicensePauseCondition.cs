/*
 * Converts the main license's fallback-free flag into the UnknownLicense pause reason.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    /// <summary>
    /// Pauses while the main license is fallback-free, reported as an unknown license.
    /// </summary>
    [Export(typeof(IUnknownLicensePauseCondition))]
    internal class UnknownLicensePauseCondition : IUnknownLicensePauseCondition
    {
        private readonly ILicenseProvider _licenseProvider;

        public UnknownLicensePauseCondition(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public Maybe<PauseReason> Evaluate()
        {
            var license = _licenseProvider.GetMainLicense();
            // A trial license that is not fallback-free yields None here. Pairing this check with
            // TrialLicensePauseCondition, as both pause sets do, covers both cases. The license is
            // fetched on every call.
            return license.IsFallbackFree() ? PauseReason.UnknownLicense : Maybe<PauseReason>.None;
        }
    }
}
