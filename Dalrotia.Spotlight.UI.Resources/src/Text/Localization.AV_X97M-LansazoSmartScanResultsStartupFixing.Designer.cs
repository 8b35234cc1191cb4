#pragma warning disable 1591

namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {
        
        internal static string AV_X97M {
            get {
                return ResourceManager.GetString("AV_X97M", resourceCulture);
            }
        }
        
        internal static string AV_XF {
            get {
                return ResourceManager.GetString("AV_XF", resourceCulture);
            }
        }
        
        internal static string AV_XM {
            get {
                return ResourceManager.GetString("AV_XM", resourceCulture);
            }
        }
        
        internal static string AV_Xuxa {
            get {
                return ResourceManager.GetString("AV_Xuxa", resourceCulture);
            }
        }
        
        internal static string AV_Yosha {
            get {
                return ResourceManager.GetString("AV_Yosha", resourceCulture);
            }
        }
        
        internal static string AvFirewallAppRulesTitle {
            get {
                return ResourceManager.GetString("AvFirewallAppRulesTitle", resourceCulture);
            }
        }
        
        internal static string AvFirewallConnected {
            get {
                return ResourceManager.GetString("AvFirewallConnected", resourceCulture);
            }
        }
        
        internal static string AvFirewallNotConnected {
            get {
                return ResourceManager.GetString("AvFirewallNotConnected", resourceCulture);
            }
        }
        
        internal static string AvFirewallNotSupported {
            get {
                return ResourceManager.GetString("AvFirewallNotSupported", resourceCulture);
            }
        }
        
        internal static string AvFirewallTitle {
            get {
                return ResourceManager.GetString("AvFirewallTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvanced {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvanced", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedIssuesFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedIssuesFixing", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedIssuesPaidSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedIssuesPaidSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedIssuesPaidTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedIssuesPaidTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedIssuesSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedIssuesSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedIssuesTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedIssuesTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedSubText {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedSubText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanAdvancedText {
            get {
                return ResourceManager.GetString("LansazoSmartScanAdvancedText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanCancelScan {
            get {
                return ResourceManager.GetString("LansazoSmartScanCancelScan", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanCookiesSubText {
            get {
                return ResourceManager.GetString("LansazoSmartScanCookiesSubText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanCookiesText {
            get {
                return ResourceManager.GetString("LansazoSmartScanCookiesText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanEnableAll {
            get {
                return ResourceManager.GetString("LansazoSmartScanEnableAll", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanErrorClose {
            get {
                return ResourceManager.GetString("LansazoSmartScanErrorClose", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanErrorSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanErrorSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanErrorTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanErrorTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixAndContinue {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixAndContinue", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixed {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixed", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedAdvancedScans {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedAdvancedScans", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedClose {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedClose", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedCookiesFixed1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedCookiesFixed1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedCookiesFixedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedCookiesFixedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedCookiesNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedCookiesNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedCookiesSkipped1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedCookiesSkipped1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedCookiesSkippedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedCookiesSkippedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedIdentityFixed {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedIdentityFixed", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedIdentityNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedIdentityNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedIdentitySkipped {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedIdentitySkipped", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedJunkFixed {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedJunkFixed", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedJunkNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedJunkNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedJunkSkipped {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedJunkSkipped", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedMalwareFixed1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedMalwareFixed1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedMalwareFixedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedMalwareFixedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedMalwareNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedMalwareNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedPrivacyFixed1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedPrivacyFixed1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedPrivacyFixedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedPrivacyFixedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedPrivacyNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedPrivacyNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedPrivacySkipped1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedPrivacySkipped1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedPrivacySkippedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedPrivacySkippedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedRegistryFixed1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedRegistryFixed1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedRegistryFixedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedRegistryFixedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedRegistryNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedRegistryNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedRegistrySkipped1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedRegistrySkipped1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedRegistrySkippedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedRegistrySkippedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedSoftwareFixed1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedSoftwareFixed1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedSoftwareFixedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedSoftwareFixedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedSoftwareNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedSoftwareNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedSoftwareSkipped1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedSoftwareSkipped1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedSoftwareSkippedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedSoftwareSkippedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedStartupFixed1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedStartupFixed1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedStartupFixedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedStartupFixedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedStartupNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedStartupNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedStartupSkipped1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedStartupSkipped1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedStartupSkippedMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedStartupSkippedMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedWifiFixed {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedWifiFixed", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedWifiNone {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedWifiNone", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixedWifiSkipped {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixedWifiSkipped", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanFixing", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanGood {
            get {
                return ResourceManager.GetString("LansazoSmartScanGood", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanInfectedFileHeader {
            get {
                return ResourceManager.GetString("LansazoSmartScanInfectedFileHeader", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanIssues {
            get {
                return ResourceManager.GetString("LansazoSmartScanIssues", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanJunkFreeText {
            get {
                return ResourceManager.GetString("LansazoSmartScanJunkFreeText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanJunkProText {
            get {
                return ResourceManager.GetString("LansazoSmartScanJunkProText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanJunkSubText {
            get {
                return ResourceManager.GetString("LansazoSmartScanJunkSubText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanMalware {
            get {
                return ResourceManager.GetString("LansazoSmartScanMalware", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanMalwareIssuesSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanMalwareIssuesSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanMalwareIssuesTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanMalwareIssuesTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanMalwareNameHeader {
            get {
                return ResourceManager.GetString("LansazoSmartScanMalwareNameHeader", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanMalwareSubText {
            get {
                return ResourceManager.GetString("LansazoSmartScanMalwareSubText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanMalwareText {
            get {
                return ResourceManager.GetString("LansazoSmartScanMalwareText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanNetworkIssuesSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanNetworkIssuesSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanNetworkIssuesTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanNetworkIssuesTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanOneMalwareIssueTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanOneMalwareIssueTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPartialFixedSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanPartialFixedSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPerformance {
            get {
                return ResourceManager.GetString("LansazoSmartScanPerformance", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPerformanceIssuesSubtitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanPerformanceIssuesSubtitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPerformanceIssuesTitle {
            get {
                return ResourceManager.GetString("LansazoSmartScanPerformanceIssuesTitle", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialIdentity {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialIdentity", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialIdentityAdvantage1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialIdentityAdvantage1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialIdentityAdvantage2 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialIdentityAdvantage2", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialIdentityFeature {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialIdentityFeature", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialIdentityFeatureDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialIdentityFeatureDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialJunk {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialJunk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialJunkAdvantage1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialJunkAdvantage1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialJunkAdvantage2 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialJunkAdvantage2", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialJunkAdvantage3 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialJunkAdvantage3", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialJunkFeature {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialJunkFeature", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialJunkFeatureDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialJunkFeatureDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialOutdatedApps {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialOutdatedApps", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialOutdatedAppsAdvantage1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialOutdatedAppsAdvantage1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialOutdatedAppsAdvantage2 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialOutdatedAppsAdvantage2", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialOutdatedAppsAdvantage3 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialOutdatedAppsAdvantage3", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialOutdatedAppsFeature {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialOutdatedAppsFeature", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialOutdatedAppsFeatureDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialOutdatedAppsFeatureDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialPrivacy {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialPrivacy", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialPrivacyAdvantage1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialPrivacyAdvantage1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialPrivacyAdvantage2 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialPrivacyAdvantage2", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialPrivacyAdvantage3 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialPrivacyAdvantage3", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialPrivacyFeature {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialPrivacyFeature", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialPrivacyFeatureDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialPrivacyFeatureDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartup {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartup", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartupAdvantage1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartupAdvantage1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartupAdvantage2 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartupAdvantage2", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartupAdvantage3 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartupAdvantage3", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartupAdvantage4 {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartupAdvantage4", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartupFeature {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartupFeature", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPotentialStartupFeatureDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanPotentialStartupFeatureDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanPrivacy {
            get {
                return ResourceManager.GetString("LansazoSmartScanPrivacy", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanRegistrySubText {
            get {
                return ResourceManager.GetString("LansazoSmartScanRegistrySubText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanRegistryText {
            get {
                return ResourceManager.GetString("LansazoSmartScanRegistryText", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResolveAll {
            get {
                return ResourceManager.GetString("LansazoSmartScanResolveAll", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultAllSelected {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultAllSelected", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultAutoSecure {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultAutoSecure", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultItemsSelected {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultItemsSelected", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultNotSecured {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultNotSecured", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsDalrotiaFirewallDisabled {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsDalrotiaFirewallDisabled", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCookies0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCookies0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCookies1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCookies1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCookiesMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCookiesMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCookiesOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCookiesOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCookiesOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCookiesOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCredentials1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCredentials1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsBrowserCredentialsMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsBrowserCredentialsMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsIdentityAssistant {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsIdentityAssistant", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsIdentityAssistant0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsIdentityAssistant0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsIdentityAssistantFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsIdentityAssistantFixing", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsIdentityAssistantOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsIdentityAssistantOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsIdentityAssistantOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsIdentityAssistantOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultSizeSelected {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultSizeSelected", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsJunk0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsJunk0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsJunkFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsJunkFixing", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsJunkFree {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsJunkFree", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsJunkOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsJunkOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsJunkOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsJunkOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsJunkPro {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsJunkPro", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsNetwork0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsNetwork0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsNetwork1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsNetwork1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsNetworkMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsNetworkMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsNetworkOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsNetworkOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsNetworkOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsNetworkOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsOutdatedApps0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsOutdatedApps0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsOutdatedApps1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsOutdatedApps1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsOutdatedAppsFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsOutdatedAppsFixing", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsOutdatedAppsMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsOutdatedAppsMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsOutdatedAppsOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsOutdatedAppsOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsOutdatedAppsOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsOutdatedAppsOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsPrivacySettings0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsPrivacySettings0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsPrivacySettings1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsPrivacySettings1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsPrivacySettingsFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsPrivacySettingsFixing", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsPrivacySettingsMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsPrivacySettingsMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsPrivacySettingsOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsPrivacySettingsOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsPrivacySettingsOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsPrivacySettingsOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsRegistry0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsRegistry0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsRegistry1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsRegistry1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsRegistryMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsRegistryMore", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsRegistryOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsRegistryOk", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsRegistryOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsRegistryOkDescr", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsStartup0 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsStartup0", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsStartup1 {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsStartup1", resourceCulture);
            }
        }
        
        internal static string LansazoSmartScanResultsStartupFixing {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsStartupFixing", resourceCulture);
            }
        }
    }
}
