/*
 * Converts the main license's trial flag into a pause reason for stages that must not run during a
 * trial.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    /// <summary>
    /// Pauses while the main license is a trial.
    /// </summary>
    [Export(typeof(ITrialLicensePauseCondition))]
    internal class TrialLicensePauseCondition : ITrialLicensePauseCondition
    {
        private readonly ILicenseProvider _licenseProvider;

        public TrialLicensePauseCondition(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public Maybe<PauseReason> Evaluate()
        {
            var license = _licenseProvider.GetMainLicense();
            // The PauseReason value converts implicitly to a Some. Non-trial licenses, including
            // fallback-free ones, yield None here and are left to UnknownLicensePauseCondition.
            return license.IsTrial() ? PauseReason.TrialLicense : Maybe<PauseReason>.None;
        }
    }
}
