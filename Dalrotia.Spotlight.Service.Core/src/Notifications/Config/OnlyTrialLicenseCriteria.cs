/*
 * Enables trial marketing notifications only while the main license is a trial. The license is
 * fetched again on each evaluation, so ending or upgrading the trial disables the notification at
 * the next check.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    [ExportEx(typeof(IOnlyTrialLicenseCriteria))]
    internal sealed class OnlyTrialLicenseCriteria : IOnlyTrialLicenseCriteria
    {
        private readonly ILicenseProvider _licenseProvider;

        public OnlyTrialLicenseCriteria(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public bool Evaluate()
        {
            return _licenseProvider.GetMainLicense().IsTrial();
        }
    }
}
