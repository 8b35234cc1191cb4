/*
 * Decides whether an issue type found by a scan is shown to the user. Users whom the paid-promo
 * specification does not classify as paid-not-Prime see every type. For those it does, ransomware
 * issues appear only with the AntiRansomware license feature, and junk files only with SystemJunk.
 * Duplicated files and browser cookies never appear for them, and every other type always does.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IIssueTypeVisibilityProvider))]
    public class IssueTypeVisibilityProvider : IIssueTypeVisibilityProvider
    {
        private readonly IPaidPromoSpecification _paidPromoSpecification;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IIssueTypeProvider _issueProvider;

        public IssueTypeVisibilityProvider(IPaidPromoSpecification paidPromoSpecification,
            ILicenseFeatureProvider licenseFeatureProvider,
            IIssueTypeProvider issueProvider)
        {
            _paidPromoSpecification = paidPromoSpecification;
            _licenseFeatureProvider = licenseFeatureProvider;
            _issueProvider = issueProvider;
        }

        /// <summary>
        /// Short-circuits: the per-type rules are looked at only when IsPaidNotPrime returns true.
        /// </summary>
        public bool IsVisibleDuringScan(IssueType issueType, LicenseInformation mainLicense)
        {
            // When user cannot see paid-promo, display all issue types that scan supports.
            return _paidPromoSpecification.IsPaidNotPrime(mainLicense) == false
                || IsVisibleToRestrictedUser(issueType);
        }

        // We need to constraint which types of issues free users with paid licenses can see.
        // Others should be collected to backend for optimization.
        private bool IsVisibleToRestrictedUser(IssueType issueType)
        {
            // Example: for a restricted user without the SystemJunk feature, JunkFiles returns
            // false, while an issue type not listed here returns true.
            switch (issueType)
            {
                case IssueType.Ransomware:
                    return _licenseFeatureProvider.HasFeature(LicenseFeature.AntiRansomware);
                case IssueType.Duplicated_File:
                case IssueType.BrowserCookies:
                    return false;
                case IssueType.JunkFiles:
                    return _licenseFeatureProvider.HasFeature(LicenseFeature.SystemJunk);
                default:
                    return true;
            }
        }
    }
}
