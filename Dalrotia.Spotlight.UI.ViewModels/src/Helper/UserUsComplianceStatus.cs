/*
 * Reports whether a user still needs US compliance verification. That is true only when the
 * feature flag is present and the profile status is VerificationPending.
 */
using DryIocAttributes;

using Dalrotia.Spotlight.Common.Utils.Features;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IUserUsComplianceStatus))]
    public class UserUsComplianceStatus : IUserUsComplianceStatus
    {
        private readonly IUserProfileModel _profileModel;
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public UserUsComplianceStatus(IUserProfileModel profileModel, IReadOnlyProductFeatureSet featureSet)
        {
            _profileModel = profileModel;
            _featureSet = featureSet;
        }

        public bool NeedsVerification()
        {
            if (!IsFeatureEnabled())
            {
                return false;
            }

            // Compliant, NotCompliant, VerificationQueued and Unknown all give false.
            // VerificationPending also covers compliance text that the profile model does not
            // recognise.
            return _profileModel.GetUserUsCompliantStatus() == UsComplianceStatus.VerificationPending;
        }

        private bool IsFeatureEnabled()
        {
            return _featureSet.Contains("UpdateUnknownUsCompliantUserEnabled") == true;
        }
    }
}
