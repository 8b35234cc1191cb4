namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {

        internal static string TimeSpanSecondMore {
            get {
                return ResourceManager.GetString("TimeSpanSecondMore", resourceCulture);
            }
        }

        internal static string TimeUnitDay {
            get {
                return ResourceManager.GetString("TimeUnitDay", resourceCulture);
            }
        }

        internal static string TimeUnitDays {
            get {
                return ResourceManager.GetString("TimeUnitDays", resourceCulture);
            }
        }

        internal static string TimeUnitHour {
            get {
                return ResourceManager.GetString("TimeUnitHour", resourceCulture);
            }
        }

        internal static string TimeUnitHours {
            get {
                return ResourceManager.GetString("TimeUnitHours", resourceCulture);
            }
        }

        internal static string TimeUnitMinute {
            get {
                return ResourceManager.GetString("TimeUnitMinute", resourceCulture);
            }
        }

        internal static string TimeUnitMinutes {
            get {
                return ResourceManager.GetString("TimeUnitMinutes", resourceCulture);
            }
        }

        internal static string TimeUnitSecond {
            get {
                return ResourceManager.GetString("TimeUnitSecond", resourceCulture);
            }
        }

        internal static string TimeUnitSeconds {
            get {
                return ResourceManager.GetString("TimeUnitSeconds", resourceCulture);
            }
        }

        internal static string TitleBarClose {
            get {
                return ResourceManager.GetString("TitleBarClose", resourceCulture);
            }
        }

        internal static string TitleBarMaximize {
            get {
                return ResourceManager.GetString("TitleBarMaximize", resourceCulture);
            }
        }

        internal static string TitleBarMinimize {
            get {
                return ResourceManager.GetString("TitleBarMinimize", resourceCulture);
            }
        }

        internal static string TitlebarMyAccount {
            get {
                return ResourceManager.GetString("TitlebarMyAccount", resourceCulture);
            }
        }

        internal static string TitleBarNewRelease {
            get {
                return ResourceManager.GetString("TitleBarNewRelease", resourceCulture);
            }
        }

        internal static string TitleBarRestore {
            get {
                return ResourceManager.GetString("TitleBarRestore", resourceCulture);
            }
        }

        internal static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }

        internal static string TrayIconTooltipSmartScanResult {
            get {
                return ResourceManager.GetString("TrayIconTooltipSmartScanResult", resourceCulture);
            }
        }

        internal static string TrayIconTooltipSmartScanResult1 {
            get {
                return ResourceManager.GetString("TrayIconTooltipSmartScanResult1", resourceCulture);
            }
        }

        internal static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }

        internal static string TxtValidationErrorIncorrectTimeFormat {
            get {
                return ResourceManager.GetString("TxtValidationErrorIncorrectTimeFormat", resourceCulture);
            }
        }

        internal static string UnitSizeByte {
            get {
                return ResourceManager.GetString("UnitSizeByte", resourceCulture);
            }
        }

        internal static string UnitSizeGigaByte {
            get {
                return ResourceManager.GetString("UnitSizeGigaByte", resourceCulture);
            }
        }

        internal static string UnitSizeKiloByte {
            get {
                return ResourceManager.GetString("UnitSizeKiloByte", resourceCulture);
            }
        }

        internal static string UnitSizeMegaByte {
            get {
                return ResourceManager.GetString("UnitSizeMegaByte", resourceCulture);
            }
        }

        internal static string UnitSizeTeraByte {
            get {
                return ResourceManager.GetString("UnitSizeTeraByte", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_AllowButton {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_AllowButton", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_CloseButton {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_CloseButton", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ConfirmationAllowAccessButton {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ConfirmationAllowAccessButton", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ConfirmationCancelButton {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ConfirmationCancelButton", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ConfirmationDesc {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ConfirmationDesc", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ConfirmationTitle {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ConfirmationTitle", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_Desc {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_Desc", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_InvalidCertificateType {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_InvalidCertificateType", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ResultFurtherSteps {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ResultFurtherSteps", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ResultOkButton {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ResultOkButton", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_ResultTitle {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_ResultTitle", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_Title {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_Title", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_Type {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_Type", resourceCulture);
            }
        }

        internal static string UnsafeConnectionNotification_URL {
            get {
                return ResourceManager.GetString("UnsafeConnectionNotification_URL", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_AllowButton {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_AllowButton", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_CloseButton {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_CloseButton", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ConfirmationAllowAccessButton {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ConfirmationAllowAccessButton", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ConfirmationCancelButton {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ConfirmationCancelButton", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ConfirmationDesc {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ConfirmationDesc", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ConfirmationTitle {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ConfirmationTitle", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_Desc {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_Desc", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ResultDesc {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ResultDesc", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ResultFurtherSteps {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ResultFurtherSteps", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ResultOkButton {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ResultOkButton", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_ResultTitle {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_ResultTitle", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_Title {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_Title", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_Type {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_Type", resourceCulture);
            }
        }

        internal static string UnsafeWebsiteNotification_URL {
            get {
                return ResourceManager.GetString("UnsafeWebsiteNotification_URL", resourceCulture);
            }
        }

        internal static string UpdateNotificationPageTitle {
            get {
                return ResourceManager.GetString("UpdateNotificationPageTitle", resourceCulture);
            }
        }

        internal static string UploadedFiles {
            get {
                return ResourceManager.GetString("UploadedFiles", resourceCulture);
            }
        }

        internal static string UploadError {
            get {
                return ResourceManager.GetString("UploadError", resourceCulture);
            }
        }

        internal static string ValueNotAvailable {
            get {
                return ResourceManager.GetString("ValueNotAvailable", resourceCulture);
            }
        }

        internal static string VpnAfterInstallPageDescription {
            get {
                return ResourceManager.GetString("VpnAfterInstallPageDescription", resourceCulture);
            }
        }

        internal static string VpnAfterInstallPageNotNowButton {
            get {
                return ResourceManager.GetString("VpnAfterInstallPageNotNowButton", resourceCulture);
            }
        }

        internal static string VpnAfterInstallPageTitle {
            get {
                return ResourceManager.GetString("VpnAfterInstallPageTitle", resourceCulture);
            }
        }

        internal static string VpnAfterInstallPageTurnOnButton {
            get {
                return ResourceManager.GetString("VpnAfterInstallPageTurnOnButton", resourceCulture);
            }
        }

        internal static string VpnBreadCrumbDashboard {
            get {
                return ResourceManager.GetString("VpnBreadCrumbDashboard", resourceCulture);
            }
        }

        internal static string VpnConnecting {
            get {
                return ResourceManager.GetString("VpnConnecting", resourceCulture);
            }
        }

        internal static string VpnConnectionNotSecure {
            get {
                return ResourceManager.GetString("VpnConnectionNotSecure", resourceCulture);
            }
        }

        internal static string VpnConnectionSecure {
            get {
                return ResourceManager.GetString("VpnConnectionSecure", resourceCulture);
            }
        }

        internal static string VpnCountdownTitle {
            get {
                return ResourceManager.GetString("VpnCountdownTitle", resourceCulture);
            }
        }

        internal static string VpnDashboardMbAvailable {
            get {
                return ResourceManager.GetString("VpnDashboardMbAvailable", resourceCulture);
            }
        }

        internal static string VpnDashboardMbConsumed {
            get {
                return ResourceManager.GetString("VpnDashboardMbConsumed", resourceCulture);
            }
        }

        internal static string VpnDashboardRetryBtn {
            get {
                return ResourceManager.GetString("VpnDashboardRetryBtn", resourceCulture);
            }
        }

        internal static string VpnDashboardSmartScanBtn {
            get {
                return ResourceManager.GetString("VpnDashboardSmartScanBtn", resourceCulture);
            }
        }

        internal static string VpnDashboardSmartScanDescription {
            get {
                return ResourceManager.GetString("VpnDashboardSmartScanDescription", resourceCulture);
            }
        }

        internal static string VpnDashboardSmartScanTitle {
            get {
                return ResourceManager.GetString("VpnDashboardSmartScanTitle", resourceCulture);
            }
        }

        internal static string VpnDashboardTitleDisconnecting {
            get {
                return ResourceManager.GetString("VpnDashboardTitleDisconnecting", resourceCulture);
            }
        }

        internal static string VpnDashboardTitleVpnConnecting {
            get {
                return ResourceManager.GetString("VpnDashboardTitleVpnConnecting", resourceCulture);
            }
        }

        internal static string VpnDashboardTitleVpnConnectionFailed {
            get {
                return ResourceManager.GetString("VpnDashboardTitleVpnConnectionFailed", resourceCulture);
            }
        }

        internal static string VpnDashboardTitleVpnLimitReached {
            get {
                return ResourceManager.GetString("VpnDashboardTitleVpnLimitReached", resourceCulture);
            }
        }

        internal static string VpnDashboardTitleVpnOff {
            get {
                return ResourceManager.GetString("VpnDashboardTitleVpnOff", resourceCulture);
            }
        }

        internal static string VpnDashboardTitleVpnOn {
            get {
                return ResourceManager.GetString("VpnDashboardTitleVpnOn", resourceCulture);
            }
        }

        internal static string VpnDashboardTurnOffBtn {
            get {
                return ResourceManager.GetString("VpnDashboardTurnOffBtn", resourceCulture);
            }
        }

        internal static string VpnDashboardTurnOnBtn {
            get {
                return ResourceManager.GetString("VpnDashboardTurnOnBtn", resourceCulture);
            }
        }

        internal static string VpnDashboardUpgradeBtn {
            get {
                return ResourceManager.GetString("VpnDashboardUpgradeBtn", resourceCulture);
            }
        }

        internal static string VpnDashboardUpgradeLink {
            get {
                return ResourceManager.GetString("VpnDashboardUpgradeLink", resourceCulture);
            }
        }

        internal static string VpnDisconnectIn {
            get {
                return ResourceManager.GetString("VpnDisconnectIn", resourceCulture);
            }
        }

        internal static string VpnDisconnecting {
            get {
                return ResourceManager.GetString("VpnDisconnecting", resourceCulture);
            }
        }

        internal static string VpnEmbargoOverlayCountryFallback {
            get {
                return ResourceManager.GetString("VpnEmbargoOverlayCountryFallback", resourceCulture);
            }
        }

        internal static string VpnEmbargoOverlayDescription {
            get {
                return ResourceManager.GetString("VpnEmbargoOverlayDescription", resourceCulture);
            }
        }

        internal static string VpnEmbargoOverlayLearnMore {
            get {
                return ResourceManager.GetString("VpnEmbargoOverlayLearnMore", resourceCulture);
            }
        }

        internal static string VpnEmbargoOverlayTitle {
            get {
                return ResourceManager.GetString("VpnEmbargoOverlayTitle", resourceCulture);
            }
        }

        internal static string VpnEmbargoPageCountryFallback {
            get {
                return ResourceManager.GetString("VpnEmbargoPageCountryFallback", resourceCulture);
            }
        }

        internal static string VpnEmbargoPageDescription {
            get {
                return ResourceManager.GetString("VpnEmbargoPageDescription", resourceCulture);
            }
        }

        internal static string VpnEmbargoPageLearnMore {
            get {
                return ResourceManager.GetString("VpnEmbargoPageLearnMore", resourceCulture);
            }
        }

        internal static string VpnEmbargoPageTitle {
            get {
                return ResourceManager.GetString("VpnEmbargoPageTitle", resourceCulture);
            }
        }

        internal static string VpnErrorMessageBtnTextCancel {
            get {
                return ResourceManager.GetString("VpnErrorMessageBtnTextCancel", resourceCulture);
            }
        }

        internal static string VpnErrorMessageBtnTextRetry {
            get {
                return ResourceManager.GetString("VpnErrorMessageBtnTextRetry", resourceCulture);
            }
        }

        internal static string VpnErrorMessageConnectFailed {
            get {
                return ResourceManager.GetString("VpnErrorMessageConnectFailed", resourceCulture);
            }
        }

        internal static string VpnErrorMessageConnectionLost {
            get {
                return ResourceManager.GetString("VpnErrorMessageConnectionLost", resourceCulture);
            }
        }

        internal static string VpnErrorMessageNetworkUnavailable {
            get {
                return ResourceManager.GetString("VpnErrorMessageNetworkUnavailable", resourceCulture);
            }
        }

        internal static string VpnErrorMessageNewDriverInstalled {
            get {
                return ResourceManager.GetString("VpnErrorMessageNewDriverInstalled", resourceCulture);
            }
        }

        internal static string VpnErrorMessageNoTapAdapter {
            get {
                return ResourceManager.GetString("VpnErrorMessageNoTapAdapter", resourceCulture);
            }
        }

        internal static string VpnErrorMessageServerUnreachable {
            get {
                return ResourceManager.GetString("VpnErrorMessageServerUnreachable", resourceCulture);
            }
        }

        internal static string VpnErrorMessageServiceNotAvailable {
            get {
                return ResourceManager.GetString("VpnErrorMessageServiceNotAvailable", resourceCulture);
            }
        }

        internal static string VpnFeatureAutoconnect {
            get {
                return ResourceManager.GetString("VpnFeatureAutoconnect", resourceCulture);
            }
        }

        internal static string VpnGoToSettings {
            get {
                return ResourceManager.GetString("VpnGoToSettings", resourceCulture);
            }
        }

        internal static string VpnIpAddress {
            get {
                return ResourceManager.GetString("VpnIpAddress", resourceCulture);
            }
        }

        internal static string VpnKeepAlwaysOn {
            get {
                return ResourceManager.GetString("VpnKeepAlwaysOn", resourceCulture);
            }
        }

        internal static string VpnLocation {
            get {
                return ResourceManager.GetString("VpnLocation", resourceCulture);
            }
        }

        internal static string VpnMonthlyTraffic {
            get {
                return ResourceManager.GetString("VpnMonthlyTraffic", resourceCulture);
            }
        }

        internal static string VpnNearestLocation {
            get {
                return ResourceManager.GetString("VpnNearestLocation", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionConnecting {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionConnecting", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionConnectionError {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionConnectionError", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionDisconnecting {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionDisconnecting", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionTrafficLimitReached {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionTrafficLimitReached", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionTurnedOff {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionTurnedOff", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionTurnedOn {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionTurnedOn", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionTurnOff {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionTurnOff", resourceCulture);
            }
        }

        internal static string VpnQuickActionDescriptionTurnOn {
            get {
                return ResourceManager.GetString("VpnQuickActionDescriptionTurnOn", resourceCulture);
            }
        }

        internal static string VpnQuickActionRetry {
            get {
                return ResourceManager.GetString("VpnQuickActionRetry", resourceCulture);
            }
        }

        internal static string VpnQuickActionUpgrade {
            get {
                return ResourceManager.GetString("VpnQuickActionUpgrade", resourceCulture);
            }
        }

        internal static string VpnStatusOff {
            get {
                return ResourceManager.GetString("VpnStatusOff", resourceCulture);
            }
        }

        internal static string VpnStatusOn {
            get {
                return ResourceManager.GetString("VpnStatusOn", resourceCulture);
            }
        }

        internal static string VpnTrafficLimitSubtitle {
            get {
                return ResourceManager.GetString("VpnTrafficLimitSubtitle", resourceCulture);
            }
        }

        internal static string VpnTrafficPrimeUpsell {
            get {
                return ResourceManager.GetString("VpnTrafficPrimeUpsell", resourceCulture);
            }
        }

        internal static string VpnTurnOff {
            get {
                return ResourceManager.GetString("VpnTurnOff", resourceCulture);
            }
        }

        internal static string VpnTurnOn {
            get {
                return ResourceManager.GetString("VpnTurnOn", resourceCulture);
            }
        }

        internal static string VpnUpsellLocation {
            get {
                return ResourceManager.GetString("VpnUpsellLocation", resourceCulture);
            }
        }

        internal static string VpnUpsellTraffic {
            get {
                return ResourceManager.GetString("VpnUpsellTraffic", resourceCulture);
            }
        }

        internal static string WebProtectionAucBlockingPageTooltip_Malware {
            get {
                return ResourceManager.GetString("WebProtectionAucBlockingPageTooltip_Malware", resourceCulture);
            }
        }

        internal static string WebProtectionAucBlockingPageTooltip_Phishing {
            get {
                return ResourceManager.GetString("WebProtectionAucBlockingPageTooltip_Phishing", resourceCulture);
            }
        }

        internal static string WebProtectionAucBlockingPageTooltip_PotentiallyUnwantedSearchEngine {
            get {
                return ResourceManager.GetString("WebProtectionAucBlockingPageTooltip_PotentiallyUnwantedSearchEngine", resourceCulture);
            }
        }

        internal static string WebProtectionAucBlockingPageTooltip_Pua {
            get {
                return ResourceManager.GetString("WebProtectionAucBlockingPageTooltip_Pua", resourceCulture);
            }
        }

        internal static string WebProtectionAucBlockingPageTooltip_Pua2 {
            get {
                return ResourceManager.GetString("WebProtectionAucBlockingPageTooltip_Pua2", resourceCulture);
            }
        }

        internal static string WebProtectionAucBlockingPageTooltip_Spam {
            get {
                return ResourceManager.GetString("WebProtectionAucBlockingPageTooltip_Spam", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageAddAsTrusted {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageAddAsTrusted", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageDalrotiaAppSettings {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageDalrotiaAppSettings", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageBlockedDomainDesc {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageBlockedDomainDesc", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageBlockedDomainToAccessIt {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageBlockedDomainToAccessIt", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageClickButton {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageClickButton", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageDelete {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageDelete", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageFromList {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageFromList", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageHideDetails {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageHideDetails", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageOpenThe {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageOpenThe", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageRefresh {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageRefresh", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageSeeDetails {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageSeeDetails", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageTheEntry {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageTheEntry", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageThisPage {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageThisPage", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageToAccess {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageToAccess", resourceCulture);
            }
        }

        internal static string WebProtectionBlockingPageToAccessWebsite {
            get {
                return ResourceManager.GetString("WebProtectionBlockingPageToAccessWebsite", resourceCulture);
            }
        }

        internal static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }

        internal static string WeeklyScheduleInfo {
            get {
                return ResourceManager.GetString("WeeklyScheduleInfo", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationExplore {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationExplore", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationScansDesc {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationScansDesc", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationScansTitle {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationScansTitle", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationSettingsDesc {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationSettingsDesc", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationSettingsTitle {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationSettingsTitle", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationTitle {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationTitle", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationWebProtectionDesc {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationWebProtectionDesc", resourceCulture);
            }
        }

        internal static string WelcomeAvMigrationWebProtectionTitle {
            get {
                return ResourceManager.GetString("WelcomeAvMigrationWebProtectionTitle", resourceCulture);
            }
        }

        internal static string WelcomeAVProISECActivationScanNow {
            get {
                return ResourceManager.GetString("WelcomeAVProISECActivationScanNow", resourceCulture);
            }
        }

        internal static string WelcomeAVProISECActivationVariant1Subtitle {
            get {
                return ResourceManager.GetString("WelcomeAVProISECActivationVariant1Subtitle", resourceCulture);
            }
        }

        internal static string WelcomeAVProISECActivationVariant1Title {
            get {
                return ResourceManager.GetString("WelcomeAVProISECActivationVariant1Title", resourceCulture);
            }
        }

        internal static string WelcomeAVProISECActivationVariant2Subtitle {
            get {
                return ResourceManager.GetString("WelcomeAVProISECActivationVariant2Subtitle", resourceCulture);
            }
        }

        internal static string WelcomeAVProISECActivationVariant2Title {
            get {
                return ResourceManager.GetString("WelcomeAVProISECActivationVariant2Title", resourceCulture);
            }
        }

        internal static string WelcomePage2Description1 {
            get {
                return ResourceManager.GetString("WelcomePage2Description1", resourceCulture);
            }
        }

        internal static string WelcomePage2Description2 {
            get {
                return ResourceManager.GetString("WelcomePage2Description2", resourceCulture);
            }
        }

        internal static string WelcomePage2RemindMeLater {
            get {
                return ResourceManager.GetString("WelcomePage2RemindMeLater", resourceCulture);
            }
        }

        internal static string WelcomePage2Title {
            get {
                return ResourceManager.GetString("WelcomePage2Title", resourceCulture);
            }
        }

        internal static string WelcomePageExpiredLicenseChangeUserBtn {
            get {
                return ResourceManager.GetString("WelcomePageExpiredLicenseChangeUserBtn", resourceCulture);
            }
        }

        internal static string WelcomePageExpiredLicenseSeeOptionsBtn {
            get {
                return ResourceManager.GetString("WelcomePageExpiredLicenseSeeOptionsBtn", resourceCulture);
            }
        }

        internal static string WelcomePageFirewallExploreBtn {
            get {
                return ResourceManager.GetString("WelcomePageFirewallExploreBtn", resourceCulture);
            }
        }

        internal static string WelcomePageFirewallSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageFirewallSubtitle", resourceCulture);
            }
        }

        internal static string WelcomePageFirewallTitle {
            get {
                return ResourceManager.GetString("WelcomePageFirewallTitle", resourceCulture);
            }
        }

        internal static string WelcomePageFirewallTryPrimeBtn {
            get {
                return ResourceManager.GetString("WelcomePageFirewallTryPrimeBtn", resourceCulture);
            }
        }

        internal static string WelcomePageFirewallTryPrimeSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageFirewallTryPrimeSubtitle", resourceCulture);
            }
        }

        internal static string WelcomePageFirewallTryPrimeTitle {
            get {
                return ResourceManager.GetString("WelcomePageFirewallTryPrimeTitle", resourceCulture);
            }
        }

        internal static string WelcomePageFirstScanLabel {
            get {
                return ResourceManager.GetString("WelcomePageFirstScanLabel", resourceCulture);
            }
        }

        internal static string WelcomePageLicenseExpiredLicenseSubtitle {
            get {
                return ResourceManager.GetString("WelcomePageLicenseExpiredLicenseSubtitle", resourceCulture);
            }
        }

        internal static string WelcomePageLicenseExpiredSubscriptionTitle {
            get {
                return ResourceManager.GetString("WelcomePageLicenseExpiredSubscriptionTitle", resourceCulture);
            }
        }

        internal static string WelcomePageLicenseExpiredTrialTitle {
            get {
                return ResourceManager.GetString("WelcomePageLicenseExpiredTrialTitle", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserAcceptBtn {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserAcceptBtn", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserBulletFast {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserBulletFast", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserBulletPrivate {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserBulletPrivate", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserBulletSafe {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserBulletSafe", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserDeclineBtn {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserDeclineBtn", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserDefaultBrowserAgreementDesc {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserDefaultBrowserAgreementDesc", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserDefaultBrowserCheckbox {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserDefaultBrowserCheckbox", resourceCulture);
            }
        }

        internal static string WelcomePageSecureBrowserFast {
            get {
                return ResourceManager.GetString("WelcomePageSecureBrowserFast", resourceCulture);
            }
        }
    }
}
