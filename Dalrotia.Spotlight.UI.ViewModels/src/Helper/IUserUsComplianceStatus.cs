/*
 * US compliance states, from unknown through pending and queued verification to compliant or not
 * compliant, plus a check for whether verification is needed.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public enum UsComplianceStatus
    {
        Unknown,
        VerificationPending,
        VerificationQueued,
        Compliant,
        NotCompliant,
    }

    public interface IUserUsComplianceStatus
    {
        bool NeedsVerification();
    }
}
