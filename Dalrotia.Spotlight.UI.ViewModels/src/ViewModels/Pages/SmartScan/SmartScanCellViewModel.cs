/*
 * Turns each smart-scan issue detail into a row model for the results view. The constructor copies
 * the fields of the concrete detail type into generic name, number and text slots, sets Size, and
 * announces the row to the scan's shared details. The checked state is not stored in the row; it
 * is read from and written to those shared details, which record explicit inclusions and
 * exclusions. Changing it tells one of two sub-category views to refresh. GetDetailsForIssueType
 * fetches the details of one issue type from the scanner service and builds a row for each one.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using Dalrotia.Spotlight.Common.Interface.Issues.Details;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
    using DryIoc;

    public class SmartScanCellViewModel : CellViewModel
    {
        /// <summary>
        /// Resolved on first use and then kept for every instance for the rest of the process.
        /// </summary>
        private static ISmartScanDetails _smartScanDetails;
        /// <summary>
        /// Static and shared by all rows, this flag selects which result view IsChecked notifies.
        /// </summary>
        public static bool IsLansazo { get; set; }

        public SmartScanCellViewModel(IIssueDetail issueDetail, IssueType issueType)
            : base(issueDetail, issueType)
        {
            // Runs before GetSize and the announcement so the row is filled in when it is
            // announced.
            SetPropsByType();
            Size = GetSize();
            SmartScanDetails.AnnounceDetail(this);
        }

        /// <summary>
        /// Only the matched case sets fields, so an unmatched detail type leaves Name, the texts
        /// and the numbers at their defaults.
        /// </summary>
        private void SetPropsByType()
        {
            var t = Translation;
            switch (IssueDetail)
            {
                case BrowserCookiesDetail bcd:
                    Name = Translation.Translate(bcd.Category);
                    Number1 = bcd.Count;
                    break;
                case JunkFilesIssueDetail jfid:
                    Name = t.Translate(jfid.Category);
                    Number1 = jfid.Count;
                    Number2 = jfid.Size;
                    break;
                case MalwareIssueDetail mid:
                    Name = t.Translate(mid.ThreatCategory) + " " + mid.ThreatName;
                    Text1 = mid.Path;
                    Text2 = mid.FileName;
                    // Malware and unsecure Wi-Fi rows show no checkbox, while every other type
                    // leaves it false.
                    HideCheckbox = true;
                    break;
                case OutdatedSoftwareIssueDetail osid:
                    // Falls back to DefaultIcon when the detail carries no icon.
                    Icon = osid.Icon.ValueOr(DefaultIcon);
                    Name = osid.DisplayName;
                    Text1 = osid.CurrentVersion;
                    Text2 = osid.NewVersion;
                    break;
                case PrivacySettingsIssueDetail psid:
                    Name = t.Translate(psid.SettingTitle);
                    Text1 = t.Translate(psid.SettingDescription);
                    break;
                case RegistryEntriesIssueDetail red:
                    Name = t.Translate(red.Category);
                    Number1 = red.Count;
                    break;
                case StartupEntriesIssueDetail sid:
                    Icon = StringToImage(sid.Icon);
                    Name = sid.Name;
                    // Start modes become translation keys; for example, a mode Enabled becomes the
                    // key StartupState_Enabled.
                    Text1 = t.Translate("StartupState_" + sid.CurrentStartMode);
                    Text2 = t.Translate("StartupState_" + sid.NewStartMode);
                    break;
                case UnsecureWifi uid:
                    Name = uid.Ssid;
                    HideCheckbox = true;
                    break;
                case PasswordManagerCredentialIssueDetail pccd:
                    Name = t.Translate(pccd.Browser);
                    Number1 = pccd.PasswordCount;
                    break;
                case IdentityAssistantInactiveIssueDetail iaiid:
                    Text1 = t.Translate(iaiid.IdentityAssistantDescription);
                    Text2 = t.Translate(iaiid.IdentityAssistantCtaDescription);
                    Text3 = iaiid.Email;
                    HideCheckbox = false;
                    break;
            }
        }

        public byte[] Icon { get; set; }

        public bool HideCheckbox { get; set; }

        public bool IsChecked
        {
            // Derived each time from the shared exclusion state, so rows for the same detail read
            // the same value.
            get =>
                !SmartScanDetails.IsDetailExcluded(this);
            set
            {
                // Setting the current value again does nothing, so nothing is included or excluded
                // twice and no view is notified.
                if (value != IsChecked)
                {
                    if (value)
                    {
                        SmartScanDetails.IncludeDetailExplicitly(this);
                    }
                    else
                    {
                        SmartScanDetails.ExcludeDetailExplicitly(this);
                    }

                    // Only one of the two result views is notified, chosen by IsLansazo.
                    if (IsLansazo)
                    {
                        GetViewModel<LansazoSmartScanResultSubCategoriesViewModel>().NotifySelectionChanged();
                        return;
                    }

                    GetViewModel<SmartScanResultSubCategoriesViewModel>().NotifySelectionChanged();
                }
            }
        }

        public string Name { get; set; }

        public ulong Number1 { get; set; }

        // Size in junk file issue
        public ulong Number2 { get; set; }

        public string Text1 { get; set; }

        public string Text2 { get; private set; }

        public string Text3 { get; private set; }

        /// <summary>
        /// Junk files are counted by number of files through Number1 rather than by byte size,
        /// while every other type counts Size. For a junk files detail with Count 12 and Size 4096,
        /// Size is 4096 and Count is 12; for a malware detail both are 1.
        /// </summary>
        public override ulong Count => IssueType == IssueType.JunkFiles ? Number1 : Size;

        private static ISmartScanDetails SmartScanDetails =>
            _smartScanDetails ?? (_smartScanDetails = Container.Resolve<ISmartScanResult>().Details);

        /// <summary>
        /// Each issue type is paired with its detail class, and an issue type not listed yields an
        /// empty list.
        /// </summary>
        public static IEnumerable<SmartScanCellViewModel> GetDetailsForIssueType(IssueType issueType, bool freeOnly)
        {
            switch (issueType)
            {
                case IssueType.BrowserCookies: return GetDetails<BrowserCookiesDetail>(issueType, freeOnly);
                case IssueType.JunkFiles: return GetDetails<JunkFilesIssueDetail>(issueType, freeOnly);
                case IssueType.Malware: return GetDetails<MalwareIssueDetail>(issueType, freeOnly);
                case IssueType.OutdatedSoftware: return GetDetails<OutdatedSoftwareIssueDetail>(issueType, freeOnly);
                case IssueType.PrivacySettings: return GetDetails<PrivacySettingsIssueDetail>(issueType, freeOnly);
                case IssueType.RegistryIssues: return GetDetails<RegistryEntriesIssueDetail>(issueType, freeOnly);
                case IssueType.StartupIssues: return GetDetails<StartupEntriesIssueDetail>(issueType, freeOnly);
                case IssueType.UnsecureWifi: return GetDetails<UnsecureWifi>(issueType, freeOnly);
                case IssueType.BrowserCredentials:
                    return GetDetails<PasswordManagerCredentialIssueDetail>(issueType, freeOnly);
                case IssueType.IdentityAssistantInactive:
                    return GetDetails<IdentityAssistantInactiveIssueDetail>(issueType, freeOnly);
            }

            return new List<SmartScanCellViewModel>();
        }

        /// <summary>
        /// Cookie, registry and password details report their count and junk files their size;
        /// every other type reports 1 per detail.
        /// </summary>
        private ulong GetSize()
        {
            switch (IssueDetail)
            {
                case BrowserCookiesDetail bcd: return bcd.Count;
                case JunkFilesIssueDetail jfid: return jfid.Size;
                case RegistryEntriesIssueDetail red: return red.Count;
                case PasswordManagerCredentialIssueDetail pmid: return pmid.PasswordCount;
            }

            return 1;
        }

        private static IEnumerable<SmartScanCellViewModel> GetDetails<T>(
            IssueType issueType, 
            bool freeOnly) where T : class, IIssueDetail
        {

            var arguments = new SmartScannerGetDetailsArgs
            {
                IssueType = issueType,
                FreeOnly = freeOnly
            };

            // The client is resolved from the container on each call, unlike the cached details.
            var response = Container.Resolve<ISmartScannerServiceClient>().GetDetails<T>(arguments);

            // ToList creates every row now, so each constructor and its announcement run once per
            // call instead of on every enumeration.
            return response.IssueDetails
                .Select(r => (IIssueDetail)r)
                .Select(item => new SmartScanCellViewModel(item, issueType))
                .ToList();
        }
    }
}
