namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {

        internal static string NotificationContentRestartLaterBtnLabel {
            get {
                return ResourceManager.GetString("NotificationContentRestartLaterBtnLabel", resourceCulture);
            }
        }

        internal static string NotificationContentRestartNowBtnLabel {
            get {
                return ResourceManager.GetString("NotificationContentRestartNowBtnLabel", resourceCulture);
            }
        }

        internal static string NotificationContentRestartNowDescription {
            get {
                return ResourceManager.GetString("NotificationContentRestartNowDescription", resourceCulture);
            }
        }

        internal static string NotificationContentRestartOkBtnLabel {
            get {
                return ResourceManager.GetString("NotificationContentRestartOkBtnLabel", resourceCulture);
            }
        }

        internal static string NotificationContentRtpDetectionBannerCTA {
            get {
                return ResourceManager.GetString("NotificationContentRtpDetectionBannerCTA", resourceCulture);
            }
        }

        internal static string NotificationContentRtpDetectionBannerText {
            get {
                return ResourceManager.GetString("NotificationContentRtpDetectionBannerText", resourceCulture);
            }
        }

        internal static string NotificationContentRtpDetectionBannerTitle {
            get {
                return ResourceManager.GetString("NotificationContentRtpDetectionBannerTitle", resourceCulture);
            }
        }

        internal static string NotificationContentRtpFileLocation {
            get {
                return ResourceManager.GetString("NotificationContentRtpFileLocation", resourceCulture);
            }
        }

        internal static string NotificationContentRtpItemName {
            get {
                return ResourceManager.GetString("NotificationContentRtpItemName", resourceCulture);
            }
        }

        internal static string NotificationContentRtpSeeDetailsLinkLabel {
            get {
                return ResourceManager.GetString("NotificationContentRtpSeeDetailsLinkLabel", resourceCulture);
            }
        }

        internal static string NotificationContentRtpStatusMovedToQuarantine {
            get {
                return ResourceManager.GetString("NotificationContentRtpStatusMovedToQuarantine", resourceCulture);
            }
        }

        internal static string NotificationContentRtpThreatName {
            get {
                return ResourceManager.GetString("NotificationContentRtpThreatName", resourceCulture);
            }
        }

        internal static string NotificationContentRtpThreatStatus {
            get {
                return ResourceManager.GetString("NotificationContentRtpThreatStatus", resourceCulture);
            }
        }

        internal static string NotificationContentRtpThreatStatusDescription {
            get {
                return ResourceManager.GetString("NotificationContentRtpThreatStatusDescription", resourceCulture);
            }
        }

        internal static string NotificationContentRtpThreatType {
            get {
                return ResourceManager.GetString("NotificationContentRtpThreatType", resourceCulture);
            }
        }

        internal static string NotificationContentSensorDetectionAllowBtn {
            get {
                return ResourceManager.GetString("NotificationContentSensorDetectionAllowBtn", resourceCulture);
            }
        }

        internal static string NotificationContentSensorDetectionCloseBtn {
            get {
                return ResourceManager.GetString("NotificationContentSensorDetectionCloseBtn", resourceCulture);
            }
        }

        internal static string NotificationContentSensorDetectionDescription {
            get {
                return ResourceManager.GetString("NotificationContentSensorDetectionDescription", resourceCulture);
            }
        }

        internal static string NotificationContentSensorItemName {
            get {
                return ResourceManager.GetString("NotificationContentSensorItemName", resourceCulture);
            }
        }

        internal static string NotificationContentSensorParent {
            get {
                return ResourceManager.GetString("NotificationContentSensorParent", resourceCulture);
            }
        }

        internal static string NotificationContentSensorSeeDetailsLinkLabel {
            get {
                return ResourceManager.GetString("NotificationContentSensorSeeDetailsLinkLabel", resourceCulture);
            }
        }

        internal static string NotificationContentSensorThreatLocation {
            get {
                return ResourceManager.GetString("NotificationContentSensorThreatLocation", resourceCulture);
            }
        }

        internal static string NotificationContentSensorThreatName {
            get {
                return ResourceManager.GetString("NotificationContentSensorThreatName", resourceCulture);
            }
        }

        internal static string NotificationContentSensorThreatType {
            get {
                return ResourceManager.GetString("NotificationContentSensorThreatType", resourceCulture);
            }
        }

        internal static string NotificationContentSensorTrigger {
            get {
                return ResourceManager.GetString("NotificationContentSensorTrigger", resourceCulture);
            }
        }

        internal static string NotificationHeaderRestart {
            get {
                return ResourceManager.GetString("NotificationHeaderRestart", resourceCulture);
            }
        }

        internal static string NotificationHeaderRestartNow {
            get {
                return ResourceManager.GetString("NotificationHeaderRestartNow", resourceCulture);
            }
        }

        internal static string NotificationHostFileProtectionSettings {
            get {
                return ResourceManager.GetString("NotificationHostFileProtectionSettings", resourceCulture);
            }
        }

        internal static string NotificationRtpCloseBtnLabel {
            get {
                return ResourceManager.GetString("NotificationRtpCloseBtnLabel", resourceCulture);
            }
        }

        internal static string NotificationRtpOpenQuarantineBtnLabel {
            get {
                return ResourceManager.GetString("NotificationRtpOpenQuarantineBtnLabel", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowanceResultDesc {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowanceResultDesc", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowanceResultDescWithLink {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowanceResultDescWithLink", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowanceResultOk {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowanceResultOk", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowanceResultSubtitle {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowanceResultSubtitle", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowConfirmationAllowBtn {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowConfirmationAllowBtn", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowConfirmationCloseBtn {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowConfirmationCloseBtn", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowConfirmationDesc {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowConfirmationDesc", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionAllowConfirmationSubtitle {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionAllowConfirmationSubtitle", resourceCulture);
            }
        }

        internal static string NotificationSensorDetectionBlockedSubtitle {
            get {
                return ResourceManager.GetString("NotificationSensorDetectionBlockedSubtitle", resourceCulture);
            }
        }

        internal static string NotificationTitleSecurityWarning {
            get {
                return ResourceManager.GetString("NotificationTitleSecurityWarning", resourceCulture);
            }
        }

        internal static string NotificationTitleVirusScans {
            get {
                return ResourceManager.GetString("NotificationTitleVirusScans", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadButton {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadButton", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadDesc {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadDesc", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadDetails {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadDetails", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadHelpLink {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadHelpLink", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadSubtitle {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadSubtitle", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadTitle {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadTitle", resourceCulture);
            }
        }

        internal static string NotificationUnresolvedThreadTitle2 {
            get {
                return ResourceManager.GetString("NotificationUnresolvedThreadTitle2", resourceCulture);
            }
        }

        internal static string NotificationUsbCheckboxInfoTooltip {
            get {
                return ResourceManager.GetString("NotificationUsbCheckboxInfoTooltip", resourceCulture);
            }
        }

        internal static string NotificationUsbDisableForDevice {
            get {
                return ResourceManager.GetString("NotificationUsbDisableForDevice", resourceCulture);
            }
        }

        internal static string NotificationUsbDismiss {
            get {
                return ResourceManager.GetString("NotificationUsbDismiss", resourceCulture);
            }
        }

        internal static string NotificationUsbName {
            get {
                return ResourceManager.GetString("NotificationUsbName", resourceCulture);
            }
        }

        internal static string NotificationUsbScan {
            get {
                return ResourceManager.GetString("NotificationUsbScan", resourceCulture);
            }
        }

        internal static string NotificationUsbScanningDescription {
            get {
                return ResourceManager.GetString("NotificationUsbScanningDescription", resourceCulture);
            }
        }

        internal static string NotificationUsbScanningTitle {
            get {
                return ResourceManager.GetString("NotificationUsbScanningTitle", resourceCulture);
            }
        }

        internal static string NotificationUsbSettingsWhitelistConnected {
            get {
                return ResourceManager.GetString("NotificationUsbSettingsWhitelistConnected", resourceCulture);
            }
        }

        internal static string NotificationUsbSettingsWhitelistDescription {
            get {
                return ResourceManager.GetString("NotificationUsbSettingsWhitelistDescription", resourceCulture);
            }
        }

        internal static string NotificationUsbSettingsWhitelistNoDeviceName {
            get {
                return ResourceManager.GetString("NotificationUsbSettingsWhitelistNoDeviceName", resourceCulture);
            }
        }

        internal static string NotInstalledTileBadgeText {
            get {
                return ResourceManager.GetString("NotInstalledTileBadgeText", resourceCulture);
            }
        }

        internal static string NumberPosition1 {
            get {
                return ResourceManager.GetString("NumberPosition1", resourceCulture);
            }
        }

        internal static string NumberPosition10 {
            get {
                return ResourceManager.GetString("NumberPosition10", resourceCulture);
            }
        }

        internal static string NumberPosition11 {
            get {
                return ResourceManager.GetString("NumberPosition11", resourceCulture);
            }
        }

        internal static string NumberPosition12 {
            get {
                return ResourceManager.GetString("NumberPosition12", resourceCulture);
            }
        }

        internal static string NumberPosition13 {
            get {
                return ResourceManager.GetString("NumberPosition13", resourceCulture);
            }
        }

        internal static string NumberPosition14 {
            get {
                return ResourceManager.GetString("NumberPosition14", resourceCulture);
            }
        }

        internal static string NumberPosition15 {
            get {
                return ResourceManager.GetString("NumberPosition15", resourceCulture);
            }
        }

        internal static string NumberPosition16 {
            get {
                return ResourceManager.GetString("NumberPosition16", resourceCulture);
            }
        }

        internal static string NumberPosition17 {
            get {
                return ResourceManager.GetString("NumberPosition17", resourceCulture);
            }
        }

        internal static string NumberPosition18 {
            get {
                return ResourceManager.GetString("NumberPosition18", resourceCulture);
            }
        }

        internal static string NumberPosition19 {
            get {
                return ResourceManager.GetString("NumberPosition19", resourceCulture);
            }
        }

        internal static string NumberPosition2 {
            get {
                return ResourceManager.GetString("NumberPosition2", resourceCulture);
            }
        }

        internal static string NumberPosition20 {
            get {
                return ResourceManager.GetString("NumberPosition20", resourceCulture);
            }
        }

        internal static string NumberPosition21 {
            get {
                return ResourceManager.GetString("NumberPosition21", resourceCulture);
            }
        }

        internal static string NumberPosition22 {
            get {
                return ResourceManager.GetString("NumberPosition22", resourceCulture);
            }
        }

        internal static string NumberPosition23 {
            get {
                return ResourceManager.GetString("NumberPosition23", resourceCulture);
            }
        }

        internal static string NumberPosition24 {
            get {
                return ResourceManager.GetString("NumberPosition24", resourceCulture);
            }
        }

        internal static string NumberPosition25 {
            get {
                return ResourceManager.GetString("NumberPosition25", resourceCulture);
            }
        }

        internal static string NumberPosition26 {
            get {
                return ResourceManager.GetString("NumberPosition26", resourceCulture);
            }
        }

        internal static string NumberPosition27 {
            get {
                return ResourceManager.GetString("NumberPosition27", resourceCulture);
            }
        }

        internal static string NumberPosition28 {
            get {
                return ResourceManager.GetString("NumberPosition28", resourceCulture);
            }
        }

        internal static string NumberPosition29 {
            get {
                return ResourceManager.GetString("NumberPosition29", resourceCulture);
            }
        }

        internal static string NumberPosition3 {
            get {
                return ResourceManager.GetString("NumberPosition3", resourceCulture);
            }
        }

        internal static string NumberPosition30 {
            get {
                return ResourceManager.GetString("NumberPosition30", resourceCulture);
            }
        }

        internal static string NumberPosition31 {
            get {
                return ResourceManager.GetString("NumberPosition31", resourceCulture);
            }
        }

        internal static string NumberPosition4 {
            get {
                return ResourceManager.GetString("NumberPosition4", resourceCulture);
            }
        }

        internal static string NumberPosition5 {
            get {
                return ResourceManager.GetString("NumberPosition5", resourceCulture);
            }
        }

        internal static string NumberPosition6 {
            get {
                return ResourceManager.GetString("NumberPosition6", resourceCulture);
            }
        }

        internal static string NumberPosition7 {
            get {
                return ResourceManager.GetString("NumberPosition7", resourceCulture);
            }
        }

        internal static string NumberPosition8 {
            get {
                return ResourceManager.GetString("NumberPosition8", resourceCulture);
            }
        }

        internal static string NumberPosition9 {
            get {
                return ResourceManager.GetString("NumberPosition9", resourceCulture);
            }
        }

        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        internal static string OnDemand {
            get {
                return ResourceManager.GetString("OnDemand", resourceCulture);
            }
        }

        internal static string OptimizerAppUnit {
            get {
                return ResourceManager.GetString("OptimizerAppUnit", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectAll {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectAll", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectAllDescription {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectAllDescription", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserAutoComplete {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserAutoComplete", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserAutoCompleteDescription {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserAutoCompleteDescription", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserCookies {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserCookies", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserCookiesDescription {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserCookiesDescription", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserHistory {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserHistory", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserHistoryDescription {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserHistoryDescription", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserJunk {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserJunk", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectBrowserJunkDescription {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectBrowserJunkDescription", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectDownloads {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectDownloads", resourceCulture);
            }
        }

        internal static string OptimizerConfirmSelectDownloadsDescription {
            get {
                return ResourceManager.GetString("OptimizerConfirmSelectDownloadsDescription", resourceCulture);
            }
        }

        internal static string OptimizerCookiesFound {
            get {
                return ResourceManager.GetString("OptimizerCookiesFound", resourceCulture);
            }
        }

        internal static string OptimizerCustomSelection {
            get {
                return ResourceManager.GetString("OptimizerCustomSelection", resourceCulture);
            }
        }

        internal static string OptimizerDoneCleanedApps {
            get {
                return ResourceManager.GetString("OptimizerDoneCleanedApps", resourceCulture);
            }
        }

        internal static string OptimizerDoneCleanedMaintenance {
            get {
                return ResourceManager.GetString("OptimizerDoneCleanedMaintenance", resourceCulture);
            }
        }

        internal static string OptimizerDoneCleanedSize {
            get {
                return ResourceManager.GetString("OptimizerDoneCleanedSize", resourceCulture);
            }
        }

        internal static string OptimizerDoneDone {
            get {
                return ResourceManager.GetString("OptimizerDoneDone", resourceCulture);
            }
        }

        internal static string OptimizerDoneHighItemUpsellText {
            get {
                return ResourceManager.GetString("OptimizerDoneHighItemUpsellText", resourceCulture);
            }
        }

        internal static string OptimizerDoneHighSizeUpsellText {
            get {
                return ResourceManager.GetString("OptimizerDoneHighSizeUpsellText", resourceCulture);
            }
        }

        internal static string OptimizerDoneHighUpsellBtn {
            get {
                return ResourceManager.GetString("OptimizerDoneHighUpsellBtn", resourceCulture);
            }
        }

        internal static string OptimizerDoneLowUpsellBtn {
            get {
                return ResourceManager.GetString("OptimizerDoneLowUpsellBtn", resourceCulture);
            }
        }

        internal static string OptimizerDoneLowUpsellText {
            get {
                return ResourceManager.GetString("OptimizerDoneLowUpsellText", resourceCulture);
            }
        }

        internal static string OptimizerDoneSkipUpsellBtn {
            get {
                return ResourceManager.GetString("OptimizerDoneSkipUpsellBtn", resourceCulture);
            }
        }

        internal static string OptimizerDoneTitle {
            get {
                return ResourceManager.GetString("OptimizerDoneTitle", resourceCulture);
            }
        }

        internal static string OptimizerFileItemName {
            get {
                return ResourceManager.GetString("OptimizerFileItemName", resourceCulture);
            }
        }

        internal static string OptimizerFileItemPath {
            get {
                return ResourceManager.GetString("OptimizerFileItemPath", resourceCulture);
            }
        }

        internal static string OptimizerFileItemSize {
            get {
                return ResourceManager.GetString("OptimizerFileItemSize", resourceCulture);
            }
        }

        internal static string OptimizerJunkFound {
            get {
                return ResourceManager.GetString("OptimizerJunkFound", resourceCulture);
            }
        }

        internal static string OptimizerLatestChanges {
            get {
                return ResourceManager.GetString("OptimizerLatestChanges", resourceCulture);
            }
        }

        internal static string OptimizerLookingForCookies {
            get {
                return ResourceManager.GetString("OptimizerLookingForCookies", resourceCulture);
            }
        }

        internal static string OptimizerLookingForJunk {
            get {
                return ResourceManager.GetString("OptimizerLookingForJunk", resourceCulture);
            }
        }

        internal static string OptimizerLookingForSlowApps {
            get {
                return ResourceManager.GetString("OptimizerLookingForSlowApps", resourceCulture);
            }
        }

        internal static string OptimizerNoIssuesFreeDescr {
            get {
                return ResourceManager.GetString("OptimizerNoIssuesFreeDescr", resourceCulture);
            }
        }

        internal static string OptimizerNoIssuesFreeTitle {
            get {
                return ResourceManager.GetString("OptimizerNoIssuesFreeTitle", resourceCulture);
            }
        }

        internal static string OptimizerNoIssuesFreeUpgrade {
            get {
                return ResourceManager.GetString("OptimizerNoIssuesFreeUpgrade", resourceCulture);
            }
        }

        internal static string OptimizerNoIssuesPaidDescr {
            get {
                return ResourceManager.GetString("OptimizerNoIssuesPaidDescr", resourceCulture);
            }
        }

        internal static string OptimizerNoIssuesPaidTitle {
            get {
                return ResourceManager.GetString("OptimizerNoIssuesPaidTitle", resourceCulture);
            }
        }

        internal static string OptimizerOptimize {
            get {
                return ResourceManager.GetString("OptimizerOptimize", resourceCulture);
            }
        }

        internal static string OptimizerOptimizeCanceling {
            get {
                return ResourceManager.GetString("OptimizerOptimizeCanceling", resourceCulture);
            }
        }

        internal static string OptimizerOptimizeProgress {
            get {
                return ResourceManager.GetString("OptimizerOptimizeProgress", resourceCulture);
            }
        }

        internal static string OptimizerPresets {
            get {
                return ResourceManager.GetString("OptimizerPresets", resourceCulture);
            }
        }

        internal static string OptimizerRecommended {
            get {
                return ResourceManager.GetString("OptimizerRecommended", resourceCulture);
            }
        }

        internal static string OptimizerRegistryItemKey {
            get {
                return ResourceManager.GetString("OptimizerRegistryItemKey", resourceCulture);
            }
        }

        internal static string OptimizerRegistryItemName {
            get {
                return ResourceManager.GetString("OptimizerRegistryItemName", resourceCulture);
            }
        }

        internal static string OptimizerResultCategoriesBreadCrumb {
            get {
                return ResourceManager.GetString("OptimizerResultCategoriesBreadCrumb", resourceCulture);
            }
        }

        internal static string OptimizerResultCategoriesTitle {
            get {
                return ResourceManager.GetString("OptimizerResultCategoriesTitle", resourceCulture);
            }
        }

        internal static string OptimizerResultCategoryTitle {
            get {
                return ResourceManager.GetString("OptimizerResultCategoryTitle", resourceCulture);
            }
        }

        internal static string OptimizerResultOverviewSubTitle {
            get {
                return ResourceManager.GetString("OptimizerResultOverviewSubTitle", resourceCulture);
            }
        }

        internal static string OptimizerResultOverviewTitle {
            get {
                return ResourceManager.GetString("OptimizerResultOverviewTitle", resourceCulture);
            }
        }

        internal static string OptimizerResultsItemCountFormat {
            get {
                return ResourceManager.GetString("OptimizerResultsItemCountFormat", resourceCulture);
            }
        }

        internal static string OptimizerReviewResults {
            get {
                return ResourceManager.GetString("OptimizerReviewResults", resourceCulture);
            }
        }

        internal static string OptimizerScan {
            get {
                return ResourceManager.GetString("OptimizerScan", resourceCulture);
            }
        }

        internal static string OptimizerScanOption1Description {
            get {
                return ResourceManager.GetString("OptimizerScanOption1Description", resourceCulture);
            }
        }

        internal static string OptimizerScanOption1Title {
            get {
                return ResourceManager.GetString("OptimizerScanOption1Title", resourceCulture);
            }
        }

        internal static string OptimizerScanOption2Description {
            get {
                return ResourceManager.GetString("OptimizerScanOption2Description", resourceCulture);
            }
        }

        internal static string OptimizerScanOption2Title {
            get {
                return ResourceManager.GetString("OptimizerScanOption2Title", resourceCulture);
            }
        }

        internal static string OptimizerScanOption3Description {
            get {
                return ResourceManager.GetString("OptimizerScanOption3Description", resourceCulture);
            }
        }

        internal static string OptimizerScanOption3Title {
            get {
                return ResourceManager.GetString("OptimizerScanOption3Title", resourceCulture);
            }
        }

        internal static string OptimizerScanProgress {
            get {
                return ResourceManager.GetString("OptimizerScanProgress", resourceCulture);
            }
        }

        internal static string OptimizerSelectAll {
            get {
                return ResourceManager.GetString("OptimizerSelectAll", resourceCulture);
            }
        }

        internal static string OptimizerSelectedSize {
            get {
                return ResourceManager.GetString("OptimizerSelectedSize", resourceCulture);
            }
        }

        internal static string OptimizerSetupCategoriesBreadCrumb {
            get {
                return ResourceManager.GetString("OptimizerSetupCategoriesBreadCrumb", resourceCulture);
            }
        }

        internal static string OptimizerSetupCategoriesSubTitle {
            get {
                return ResourceManager.GetString("OptimizerSetupCategoriesSubTitle", resourceCulture);
            }
        }

        internal static string OptimizerSetupCategoriesTitle {
            get {
                return ResourceManager.GetString("OptimizerSetupCategoriesTitle", resourceCulture);
            }
        }

        internal static string OptimizerStartPageTitle {
            get {
                return ResourceManager.GetString("OptimizerStartPageTitle", resourceCulture);
            }
        }

        internal static string OptimizerTotalSize {
            get {
                return ResourceManager.GetString("OptimizerTotalSize", resourceCulture);
            }
        }

        internal static string OverlayWelcomeCTA {
            get {
                return ResourceManager.GetString("OverlayWelcomeCTA", resourceCulture);
            }
        }

        internal static string OverlayWelcomePerformanceLabel {
            get {
                return ResourceManager.GetString("OverlayWelcomePerformanceLabel", resourceCulture);
            }
        }

        internal static string OverlayWelcomePerformanceTitle {
            get {
                return ResourceManager.GetString("OverlayWelcomePerformanceTitle", resourceCulture);
            }
        }

        internal static string OverlayWelcomePrivacyLabel {
            get {
                return ResourceManager.GetString("OverlayWelcomePrivacyLabel", resourceCulture);
            }
        }

        internal static string OverlayWelcomePrivacyTitle {
            get {
                return ResourceManager.GetString("OverlayWelcomePrivacyTitle", resourceCulture);
            }
        }

        internal static string OverlayWelcomeSecurityTitle {
            get {
                return ResourceManager.GetString("OverlayWelcomeSecurityTitle", resourceCulture);
            }
        }

        internal static string PaginationPageStatus {
            get {
                return ResourceManager.GetString("PaginationPageStatus", resourceCulture);
            }
        }

        internal static string PasswordDialogTitle {
            get {
                return ResourceManager.GetString("PasswordDialogTitle", resourceCulture);
            }
        }

        internal static string PasswordDialogUnlock {
            get {
                return ResourceManager.GetString("PasswordDialogUnlock", resourceCulture);
            }
        }

        internal static string PasswordManagerQuickActionButton {
            get {
                return ResourceManager.GetString("PasswordManagerQuickActionButton", resourceCulture);
            }
        }

        internal static string PasswordManagerQuickActionDescription {
            get {
                return ResourceManager.GetString("PasswordManagerQuickActionDescription", resourceCulture);
            }
        }

        internal static string PasswordManagerQuickActionTitle {
            get {
                return ResourceManager.GetString("PasswordManagerQuickActionTitle", resourceCulture);
            }
        }

        internal static string PerformanceAdvancedToolsTileDescription {
            get {
                return ResourceManager.GetString("PerformanceAdvancedToolsTileDescription", resourceCulture);
            }
        }

        internal static string PerformanceAdvancedToolsTileTitle {
            get {
                return ResourceManager.GetString("PerformanceAdvancedToolsTileTitle", resourceCulture);
            }
        }

        internal static string PerformanceBatterySaverTileDescription {
            get {
                return ResourceManager.GetString("PerformanceBatterySaverTileDescription", resourceCulture);
            }
        }

        internal static string PerformanceBatterySaverTileTitle {
            get {
                return ResourceManager.GetString("PerformanceBatterySaverTileTitle", resourceCulture);
            }
        }

        internal static string PerformanceCleanerTileDescription {
            get {
                return ResourceManager.GetString("PerformanceCleanerTileDescription", resourceCulture);
            }
        }

        internal static string PerformanceCleanerTileTitle {
            get {
                return ResourceManager.GetString("PerformanceCleanerTileTitle", resourceCulture);
            }
        }

        internal static string PerformanceDriverUpdaterTileDescription {
            get {
                return ResourceManager.GetString("PerformanceDriverUpdaterTileDescription", resourceCulture);
            }
        }

        internal static string PerformanceDriverUpdaterTileTitle {
            get {
                return ResourceManager.GetString("PerformanceDriverUpdaterTileTitle", resourceCulture);
            }
        }

        internal static string PerformanceDuplicateFilesFinderTileDescription {
            get {
                return ResourceManager.GetString("PerformanceDuplicateFilesFinderTileDescription", resourceCulture);
            }
        }

        internal static string PerformanceDuplicateFilesFinderTileTitle {
            get {
                return ResourceManager.GetString("PerformanceDuplicateFilesFinderTileTitle", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterCPURequirementInfo {
            get {
                return ResourceManager.GetString("PerformanceGameboosterCPURequirementInfo", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterIncompatabileText {
            get {
                return ResourceManager.GetString("PerformanceGameboosterIncompatabileText", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterMaxCPURequirementInfo {
            get {
                return ResourceManager.GetString("PerformanceGameboosterMaxCPURequirementInfo", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterOff {
            get {
                return ResourceManager.GetString("PerformanceGameboosterOff", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterOffDescription {
            get {
                return ResourceManager.GetString("PerformanceGameboosterOffDescription", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterOn {
            get {
                return ResourceManager.GetString("PerformanceGameboosterOn", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterOnDescription {
            get {
                return ResourceManager.GetString("PerformanceGameboosterOnDescription", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterRequirements {
            get {
                return ResourceManager.GetString("PerformanceGameboosterRequirements", resourceCulture);
            }
        }

        internal static string PerformanceGameBoosterTileDescription {
            get {
                return ResourceManager.GetString("PerformanceGameBoosterTileDescription", resourceCulture);
            }
        }

        internal static string PerformanceGameBoosterTileTitle {
            get {
                return ResourceManager.GetString("PerformanceGameBoosterTileTitle", resourceCulture);
            }
        }

        internal static string PerformanceGameboosterTitle {
            get {
                return ResourceManager.GetString("PerformanceGameboosterTitle", resourceCulture);
            }
        }

        internal static string PerformanceGameBoosterTurnOff {
            get {
                return ResourceManager.GetString("PerformanceGameBoosterTurnOff", resourceCulture);
            }
        }

        internal static string PerformanceGameBoosterTurnOn {
            get {
                return ResourceManager.GetString("PerformanceGameBoosterTurnOn", resourceCulture);
            }
        }
    }
}
