namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {

        internal static string SmartscanResultsTitlePrivacy {
            get {
                return ResourceManager.GetString("SmartscanResultsTitlePrivacy", resourceCulture);
            }
        }
        
        internal static string SmartscanResultsTitleSecurity {
            get {
                return ResourceManager.GetString("SmartscanResultsTitleSecurity", resourceCulture);
            }
        }
        
        internal static string SmartScanResultWelcomePageTitle {
            get {
                return ResourceManager.GetString("SmartScanResultWelcomePageTitle", resourceCulture);
            }
        }
        
        internal static string SmartScanTitle {
            get {
                return ResourceManager.GetString("SmartScanTitle", resourceCulture);
            }
        }
        
        internal static string SmartScanUnresolvedIssuesPopupCloseBtn {
            get {
                return ResourceManager.GetString("SmartScanUnresolvedIssuesPopupCloseBtn", resourceCulture);
            }
        }
        
        internal static string SmartScanUnresolvedIssuesPopupCtaBtn {
            get {
                return ResourceManager.GetString("SmartScanUnresolvedIssuesPopupCtaBtn", resourceCulture);
            }
        }
        
        internal static string SmartScanUnresolvedIssuesPopupDesc {
            get {
                return ResourceManager.GetString("SmartScanUnresolvedIssuesPopupDesc", resourceCulture);
            }
        }

        internal static string SmartScanUnresolvedIssuesPopupTitle {
            get {
                return ResourceManager.GetString("SmartScanUnresolvedIssuesPopupTitle", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdaterDashboardDescription {
            get {
                return ResourceManager.GetString("SoftwareUpdaterDashboardDescription", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdaterDashboardRunScanButton {
            get {
                return ResourceManager.GetString("SoftwareUpdaterDashboardRunScanButton", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdaterDashboardTitle {
            get {
                return ResourceManager.GetString("SoftwareUpdaterDashboardTitle", resourceCulture);
            }
        }
        
        internal static string SpeedupAfterInstallPageDescription {
            get {
                return ResourceManager.GetString("SpeedupAfterInstallPageDescription", resourceCulture);
            }
        }
        
        internal static string SpeedupAfterInstallPageTitle {
            get {
                return ResourceManager.GetString("SpeedupAfterInstallPageTitle", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardAdvancedToolsButton {
            get {
                return ResourceManager.GetString("SpeedupDashboardAdvancedToolsButton", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardAdvancedToolsDescription {
            get {
                return ResourceManager.GetString("SpeedupDashboardAdvancedToolsDescription", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardDescription {
            get {
                return ResourceManager.GetString("SpeedupDashboardDescription", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardDuplicateFinderButton {
            get {
                return ResourceManager.GetString("SpeedupDashboardDuplicateFinderButton", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardDuplicateFinderDescription {
            get {
                return ResourceManager.GetString("SpeedupDashboardDuplicateFinderDescription", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardRunScanButton {
            get {
                return ResourceManager.GetString("SpeedupDashboardRunScanButton", resourceCulture);
            }
        }
        
        internal static string SpeedupDashboardTitle {
            get {
                return ResourceManager.GetString("SpeedupDashboardTitle", resourceCulture);
            }
        }
        
        internal static string Startup_APPS {
            get {
                return ResourceManager.GetString("Startup_APPS", resourceCulture);
            }
        }
        
        internal static string Startup_APPS_Descr {
            get {
                return ResourceManager.GetString("Startup_APPS_Descr", resourceCulture);
            }
        }
        
        internal static string Startup_APPS_SLOWING_YOU_DOWN {
            get {
                return ResourceManager.GetString("Startup_APPS_SLOWING_YOU_DOWN", resourceCulture);
            }
        }
        
        internal static string StartupState_Delayed {
            get {
                return ResourceManager.GetString("StartupState_Delayed", resourceCulture);
            }
        }
        
        internal static string StartupState_Disabled {
            get {
                return ResourceManager.GetString("StartupState_Disabled", resourceCulture);
            }
        }
        
        internal static string StartupState_Normal {
            get {
                return ResourceManager.GetString("StartupState_Normal", resourceCulture);
            }
        }
        
        internal static string StatusBarUpdateWhileScanIsRunningConfirmationClose {
            get {
                return ResourceManager.GetString("StatusBarUpdateWhileScanIsRunningConfirmationClose", resourceCulture);
            }
        }
        
        internal static string StatusBarUpdateWhileScanIsRunningConfirmationDescription {
            get {
                return ResourceManager.GetString("StatusBarUpdateWhileScanIsRunningConfirmationDescription", resourceCulture);
            }
        }
        
        internal static string StatusBarUpdateWhileScanIsRunningConfirmationNo {
            get {
                return ResourceManager.GetString("StatusBarUpdateWhileScanIsRunningConfirmationNo", resourceCulture);
            }
        }
        
        internal static string StatusBarUpdateWhileScanIsRunningConfirmationTitle {
            get {
                return ResourceManager.GetString("StatusBarUpdateWhileScanIsRunningConfirmationTitle", resourceCulture);
            }
        }
        
        internal static string StatusBarUpdateWhileScanIsRunningConfirmationUpdate {
            get {
                return ResourceManager.GetString("StatusBarUpdateWhileScanIsRunningConfirmationUpdate", resourceCulture);
            }
        }
        
        internal static string StatusBarUpdateWhileScanIsRunningConfirmationYes {
            get {
                return ResourceManager.GetString("StatusBarUpdateWhileScanIsRunningConfirmationYes", resourceCulture);
            }
        }
        
        internal static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        internal static string SWU_UpdateInProgress {
            get {
                return ResourceManager.GetString("SWU_UpdateInProgress", resourceCulture);
            }
        }
        
        internal static string SWU_Updating {
            get {
                return ResourceManager.GetString("SWU_Updating", resourceCulture);
            }
        }
        
        internal static string SwuAfterInstallPageDescription {
            get {
                return ResourceManager.GetString("SwuAfterInstallPageDescription", resourceCulture);
            }
        }
        
        internal static string SwuAfterInstallPageNotNowButton {
            get {
                return ResourceManager.GetString("SwuAfterInstallPageNotNowButton", resourceCulture);
            }
        }
        
        internal static string SwuAfterInstallPageRunScanButton {
            get {
                return ResourceManager.GetString("SwuAfterInstallPageRunScanButton", resourceCulture);
            }
        }
        
        internal static string SwuAfterInstallPageTitle {
            get {
                return ResourceManager.GetString("SwuAfterInstallPageTitle", resourceCulture);
            }
        }
        
        internal static string SwuAfterInstallReminderPageDescription {
            get {
                return ResourceManager.GetString("SwuAfterInstallReminderPageDescription", resourceCulture);
            }
        }
        
        internal static string SwuAfterInstallReminderPageTitle {
            get {
                return ResourceManager.GetString("SwuAfterInstallReminderPageTitle", resourceCulture);
            }
        }
        
        internal static string SWUAppCurrentVersionHeader {
            get {
                return ResourceManager.GetString("SWUAppCurrentVersionHeader", resourceCulture);
            }
        }
        
        internal static string SWUAppExcluded {
            get {
                return ResourceManager.GetString("SWUAppExcluded", resourceCulture);
            }
        }
        
        internal static string SWUAppInQueue {
            get {
                return ResourceManager.GetString("SWUAppInQueue", resourceCulture);
            }
        }
        
        internal static string SWUAppLatestVersionHeader {
            get {
                return ResourceManager.GetString("SWUAppLatestVersionHeader", resourceCulture);
            }
        }
        
        internal static string SWUAppNameHeader {
            get {
                return ResourceManager.GetString("SWUAppNameHeader", resourceCulture);
            }
        }
        
        internal static string SWUAppSeverityHeader {
            get {
                return ResourceManager.GetString("SWUAppSeverityHeader", resourceCulture);
            }
        }
        
        internal static string SWUAppUpdateAction {
            get {
                return ResourceManager.GetString("SWUAppUpdateAction", resourceCulture);
            }
        }
        
        internal static string SWUAppUpdateFailed {
            get {
                return ResourceManager.GetString("SWUAppUpdateFailed", resourceCulture);
            }
        }
        
        internal static string SWUAppUpdating {
            get {
                return ResourceManager.GetString("SWUAppUpdating", resourceCulture);
            }
        }
        
        internal static string SWUAppUpToDate {
            get {
                return ResourceManager.GetString("SWUAppUpToDate", resourceCulture);
            }
        }
        
        internal static string SWUCancelUpdatesConfirmationDialogCancel {
            get {
                return ResourceManager.GetString("SWUCancelUpdatesConfirmationDialogCancel", resourceCulture);
            }
        }
        
        internal static string SWUCancelUpdatesConfirmationDialogDescription {
            get {
                return ResourceManager.GetString("SWUCancelUpdatesConfirmationDialogDescription", resourceCulture);
            }
        }
        
        internal static string SWUCancelUpdatesConfirmationDialogKeepUpdating {
            get {
                return ResourceManager.GetString("SWUCancelUpdatesConfirmationDialogKeepUpdating", resourceCulture);
            }
        }
        
        internal static string SWUCancelUpdatesConfirmationDialogTitle {
            get {
                return ResourceManager.GetString("SWUCancelUpdatesConfirmationDialogTitle", resourceCulture);
            }
        }
        
        internal static string SWUIntroAutoUpdate {
            get {
                return ResourceManager.GetString("SWUIntroAutoUpdate", resourceCulture);
            }
        }
        
        internal static string SWUIntroBackAction {
            get {
                return ResourceManager.GetString("SWUIntroBackAction", resourceCulture);
            }
        }
        
        internal static string SWUIntroBreadcrumb {
            get {
                return ResourceManager.GetString("SWUIntroBreadcrumb", resourceCulture);
            }
        }
        
        internal static string SWUIntroFindUpdatesAction {
            get {
                return ResourceManager.GetString("SWUIntroFindUpdatesAction", resourceCulture);
            }
        }
        
        internal static string SWUIntroFirstTimeDescription {
            get {
                return ResourceManager.GetString("SWUIntroFirstTimeDescription", resourceCulture);
            }
        }
        
        internal static string SWUIntroTitle {
            get {
                return ResourceManager.GetString("SWUIntroTitle", resourceCulture);
            }
        }
        
        internal static string SWULastUpdate {
            get {
                return ResourceManager.GetString("SWULastUpdate", resourceCulture);
            }
        }
        
        internal static string SWULastUpdateJustNow {
            get {
                return ResourceManager.GetString("SWULastUpdateJustNow", resourceCulture);
            }
        }
        
        internal static string SWUScanErrorDescription {
            get {
                return ResourceManager.GetString("SWUScanErrorDescription", resourceCulture);
            }
        }
        
        internal static string SWUScanErrorHeadline {
            get {
                return ResourceManager.GetString("SWUScanErrorHeadline", resourceCulture);
            }
        }
        
        internal static string SWUScanErrorOkButton {
            get {
                return ResourceManager.GetString("SWUScanErrorOkButton", resourceCulture);
            }
        }
        
        internal static string SWUScanNoConnectionErrorCancelButton {
            get {
                return ResourceManager.GetString("SWUScanNoConnectionErrorCancelButton", resourceCulture);
            }
        }
        
        internal static string SWUScanNoConnectionErrorDescription {
            get {
                return ResourceManager.GetString("SWUScanNoConnectionErrorDescription", resourceCulture);
            }
        }
        
        internal static string SWUScanNoConnectionErrorHeadline {
            get {
                return ResourceManager.GetString("SWUScanNoConnectionErrorHeadline", resourceCulture);
            }
        }
        
        internal static string SWUScanNoConnectionErrorRetryButton {
            get {
                return ResourceManager.GetString("SWUScanNoConnectionErrorRetryButton", resourceCulture);
            }
        }
        
        internal static string SWUScanProgressText {
            get {
                return ResourceManager.GetString("SWUScanProgressText", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewAllUpToDateTitle {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewAllUpToDateTitle", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewAutoUpdateToggle {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewAutoUpdateToggle", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewBackAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewBackAction", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewOutdatedTitle1 {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewOutdatedTitle1", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewOutdatedTitleMany {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewOutdatedTitleMany", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewRescanAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewRescanAction", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewRestartNowAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewRestartNowAction", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewRestartRequiredTitle {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewRestartRequiredTitle", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewScannedApps {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewScannedApps", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewSelectedUpToDateTitle {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewSelectedUpToDateTitle", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewShowAllAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewShowAllAction", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewShowOutdatedAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewShowOutdatedAction", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewUpdateAllAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewUpdateAllAction", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewUpdateInProgress {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewUpdateInProgress", resourceCulture);
            }
        }
        
        internal static string SWUScanResultOverviewUpdateSelectedAction {
            get {
                return ResourceManager.GetString("SWUScanResultOverviewUpdateSelectedAction", resourceCulture);
            }
        }
        
        internal static string SWUSeverityCritical {
            get {
                return ResourceManager.GetString("SWUSeverityCritical", resourceCulture);
            }
        }
        
        internal static string SWUSeverityLow {
            get {
                return ResourceManager.GetString("SWUSeverityLow", resourceCulture);
            }
        }
        
        internal static string SWUSeverityModerate {
            get {
                return ResourceManager.GetString("SWUSeverityModerate", resourceCulture);
            }
        }
        
        internal static string TakeALookHintText {
            get {
                return ResourceManager.GetString("TakeALookHintText", resourceCulture);
            }
        }
        
        internal static string Threat_ACAD_Header {
            get {
                return ResourceManager.GetString("Threat_ACAD_Header", resourceCulture);
            }
        }
        
        internal static string Threat_ACAD_Info {
            get {
                return ResourceManager.GetString("Threat_ACAD_Info", resourceCulture);
            }
        }
        
        internal static string Threat_ACAD_Type {
            get {
                return ResourceManager.GetString("Threat_ACAD_Type", resourceCulture);
            }
        }
        
        internal static string Threat_ADSPY_Header {
            get {
                return ResourceManager.GetString("Threat_ADSPY_Header", resourceCulture);
            }
        }
        
        internal static string Threat_ADSPY_Info {
            get {
                return ResourceManager.GetString("Threat_ADSPY_Info", resourceCulture);
            }
        }
        
        internal static string Threat_ADSPY_Type {
            get {
                return ResourceManager.GetString("Threat_ADSPY_Type", resourceCulture);
            }
        }
        
        internal static string Threat_ADWARE_Header {
            get {
                return ResourceManager.GetString("Threat_ADWARE_Header", resourceCulture);
            }
        }
        
        internal static string Threat_ADWARE_Info {
            get {
                return ResourceManager.GetString("Threat_ADWARE_Info", resourceCulture);
            }
        }
        
        internal static string Threat_ADWARE_Type {
            get {
                return ResourceManager.GetString("Threat_ADWARE_Type", resourceCulture);
            }
        }
        
        internal static string Threat_APPL_Header {
            get {
                return ResourceManager.GetString("Threat_APPL_Header", resourceCulture);
            }
        }
        
        internal static string Threat_APPL_Info {
            get {
                return ResourceManager.GetString("Threat_APPL_Info", resourceCulture);
            }
        }
        
        internal static string Threat_APPL_Type {
            get {
                return ResourceManager.GetString("Threat_APPL_Type", resourceCulture);
            }
        }
        
        internal static string Threat_BAT_Header {
            get {
                return ResourceManager.GetString("Threat_BAT_Header", resourceCulture);
            }
        }
        
        internal static string Threat_BAT_Info {
            get {
                return ResourceManager.GetString("Threat_BAT_Info", resourceCulture);
            }
        }
        
        internal static string Threat_BAT_Type {
            get {
                return ResourceManager.GetString("Threat_BAT_Type", resourceCulture);
            }
        }
        
        internal static string Threat_BDS_Header {
            get {
                return ResourceManager.GetString("Threat_BDS_Header", resourceCulture);
            }
        }
        
        internal static string Threat_BDS_Info {
            get {
                return ResourceManager.GetString("Threat_BDS_Info", resourceCulture);
            }
        }
        
        internal static string Threat_BDS_Type {
            get {
                return ResourceManager.GetString("Threat_BDS_Type", resourceCulture);
            }
        }
        
        internal static string Threat_Default_Header {
            get {
                return ResourceManager.GetString("Threat_Default_Header", resourceCulture);
            }
        }
        
        internal static string Threat_Default_Info {
            get {
                return ResourceManager.GetString("Threat_Default_Info", resourceCulture);
            }
        }
        
        internal static string Threat_Default_Type {
            get {
                return ResourceManager.GetString("Threat_Default_Type", resourceCulture);
            }
        }
        
        internal static string Threat_DIAL_Header {
            get {
                return ResourceManager.GetString("Threat_DIAL_Header", resourceCulture);
            }
        }
        
        internal static string Threat_DIAL_Info {
            get {
                return ResourceManager.GetString("Threat_DIAL_Info", resourceCulture);
            }
        }
        
        internal static string Threat_DIAL_Type {
            get {
                return ResourceManager.GetString("Threat_DIAL_Type", resourceCulture);
            }
        }
        
        internal static string Threat_DR_Header {
            get {
                return ResourceManager.GetString("Threat_DR_Header", resourceCulture);
            }
        }
        
        internal static string Threat_DR_Info {
            get {
                return ResourceManager.GetString("Threat_DR_Info", resourceCulture);
            }
        }
        
        internal static string Threat_DR_Type {
            get {
                return ResourceManager.GetString("Threat_DR_Type", resourceCulture);
            }
        }
        
        internal static string Threat_EICAR_Header {
            get {
                return ResourceManager.GetString("Threat_EICAR_Header", resourceCulture);
            }
        }
        
        internal static string Threat_EICAR_Info {
            get {
                return ResourceManager.GetString("Threat_EICAR_Info", resourceCulture);
            }
        }
        
        internal static string Threat_EICAR_Type {
            get {
                return ResourceManager.GetString("Threat_EICAR_Type", resourceCulture);
            }
        }
        
        internal static string Threat_EXP_Header {
            get {
                return ResourceManager.GetString("Threat_EXP_Header", resourceCulture);
            }
        }
        
        internal static string Threat_EXP_Info {
            get {
                return ResourceManager.GetString("Threat_EXP_Info", resourceCulture);
            }
        }
        
        internal static string Threat_EXP_Type {
            get {
                return ResourceManager.GetString("Threat_EXP_Type", resourceCulture);
            }
        }
        
        internal static string Threat_GAME_Header {
            get {
                return ResourceManager.GetString("Threat_GAME_Header", resourceCulture);
            }
        }
        
        internal static string Threat_GAME_Info {
            get {
                return ResourceManager.GetString("Threat_GAME_Info", resourceCulture);
            }
        }
        
        internal static string Threat_GAME_Type {
            get {
                return ResourceManager.GetString("Threat_GAME_Type", resourceCulture);
            }
        }
        
        internal static string Threat_HEUR_Header {
            get {
                return ResourceManager.GetString("Threat_HEUR_Header", resourceCulture);
            }
        }
        
        internal static string Threat_HEUR_Info {
            get {
                return ResourceManager.GetString("Threat_HEUR_Info", resourceCulture);
            }
        }
        
        internal static string Threat_HEUR_Type {
            get {
                return ResourceManager.GetString("Threat_HEUR_Type", resourceCulture);
            }
        }
        
        internal static string Threat_HTML_Header {
            get {
                return ResourceManager.GetString("Threat_HTML_Header", resourceCulture);
            }
        }
        
        internal static string Threat_HTML_Info {
            get {
                return ResourceManager.GetString("Threat_HTML_Info", resourceCulture);
            }
        }
        
        internal static string Threat_HTML_Type {
            get {
                return ResourceManager.GetString("Threat_HTML_Type", resourceCulture);
            }
        }
        
        internal static string Threat_INF_Header {
            get {
                return ResourceManager.GetString("Threat_INF_Header", resourceCulture);
            }
        }
        
        internal static string Threat_INF_Info {
            get {
                return ResourceManager.GetString("Threat_INF_Info", resourceCulture);
            }
        }
        
        internal static string Threat_INF_Type {
            get {
                return ResourceManager.GetString("Threat_INF_Type", resourceCulture);
            }
        }
        
        internal static string Threat_JOKE_Header {
            get {
                return ResourceManager.GetString("Threat_JOKE_Header", resourceCulture);
            }
        }
        
        internal static string Threat_JOKE_Info {
            get {
                return ResourceManager.GetString("Threat_JOKE_Info", resourceCulture);
            }
        }
        
        internal static string Threat_JOKE_Type {
            get {
                return ResourceManager.GetString("Threat_JOKE_Type", resourceCulture);
            }
        }
        
        internal static string Threat_JS_Header {
            get {
                return ResourceManager.GetString("Threat_JS_Header", resourceCulture);
            }
        }
        
        internal static string Threat_JS_Info {
            get {
                return ResourceManager.GetString("Threat_JS_Info", resourceCulture);
            }
        }
        
        internal static string Threat_JS_Type {
            get {
                return ResourceManager.GetString("Threat_JS_Type", resourceCulture);
            }
        }
        
        internal static string Threat_LNK_Header {
            get {
                return ResourceManager.GetString("Threat_LNK_Header", resourceCulture);
            }
        }
        
        internal static string Threat_LNK_Info {
            get {
                return ResourceManager.GetString("Threat_LNK_Info", resourceCulture);
            }
        }
        
        internal static string Threat_LNK_Type {
            get {
                return ResourceManager.GetString("Threat_LNK_Type", resourceCulture);
            }
        }
        
        internal static string Threat_PHISH_Header {
            get {
                return ResourceManager.GetString("Threat_PHISH_Header", resourceCulture);
            }
        }
        
        internal static string Threat_PHISH_Info {
            get {
                return ResourceManager.GetString("Threat_PHISH_Info", resourceCulture);
            }
        }
        
        internal static string Threat_PHISH_Type {
            get {
                return ResourceManager.GetString("Threat_PHISH_Type", resourceCulture);
            }
        }
        
        internal static string Threat_PUA_Header {
            get {
                return ResourceManager.GetString("Threat_PUA_Header", resourceCulture);
            }
        }
        
        internal static string Threat_PUA_Info {
            get {
                return ResourceManager.GetString("Threat_PUA_Info", resourceCulture);
            }
        }
        
        internal static string Threat_PUA_Type {
            get {
                return ResourceManager.GetString("Threat_PUA_Type", resourceCulture);
            }
        }
        
        internal static string Threat_RKIT_Header {
            get {
                return ResourceManager.GetString("Threat_RKIT_Header", resourceCulture);
            }
        }
        
        internal static string Threat_RKIT_Info {
            get {
                return ResourceManager.GetString("Threat_RKIT_Info", resourceCulture);
            }
        }
        
        internal static string Threat_RKIT_Type {
            get {
                return ResourceManager.GetString("Threat_RKIT_Type", resourceCulture);
            }
        }
        
        internal static string Threat_SPR_Header {
            get {
                return ResourceManager.GetString("Threat_SPR_Header", resourceCulture);
            }
        }
        
        internal static string Threat_SPR_Info {
            get {
                return ResourceManager.GetString("Threat_SPR_Info", resourceCulture);
            }
        }
        
        internal static string Threat_SPR_Type {
            get {
                return ResourceManager.GetString("Threat_SPR_Type", resourceCulture);
            }
        }
        
        internal static string Threat_TR_Header {
            get {
                return ResourceManager.GetString("Threat_TR_Header", resourceCulture);
            }
        }
        
        internal static string Threat_TR_Info {
            get {
                return ResourceManager.GetString("Threat_TR_Info", resourceCulture);
            }
        }
        
        internal static string Threat_TR_Type {
            get {
                return ResourceManager.GetString("Threat_TR_Type", resourceCulture);
            }
        }
        
        internal static string Threat_VBS_Header {
            get {
                return ResourceManager.GetString("Threat_VBS_Header", resourceCulture);
            }
        }
        
        internal static string Threat_VBS_Info {
            get {
                return ResourceManager.GetString("Threat_VBS_Info", resourceCulture);
            }
        }
        
        internal static string Threat_VBS_Type {
            get {
                return ResourceManager.GetString("Threat_VBS_Type", resourceCulture);
            }
        }
        
        internal static string Threat_W16_Header {
            get {
                return ResourceManager.GetString("Threat_W16_Header", resourceCulture);
            }
        }
        
        internal static string Threat_W16_Info {
            get {
                return ResourceManager.GetString("Threat_W16_Info", resourceCulture);
            }
        }
        
        internal static string Threat_W16_Type {
            get {
                return ResourceManager.GetString("Threat_W16_Type", resourceCulture);
            }
        }
        
        internal static string Threat_W2000M_Header {
            get {
                return ResourceManager.GetString("Threat_W2000M_Header", resourceCulture);
            }
        }
        
        internal static string Threat_W2000M_Info {
            get {
                return ResourceManager.GetString("Threat_W2000M_Info", resourceCulture);
            }
        }
        
        internal static string Threat_W2000M_Type {
            get {
                return ResourceManager.GetString("Threat_W2000M_Type", resourceCulture);
            }
        }
        
        internal static string Threat_W32_Header {
            get {
                return ResourceManager.GetString("Threat_W32_Header", resourceCulture);
            }
        }
        
        internal static string Threat_W32_Info {
            get {
                return ResourceManager.GetString("Threat_W32_Info", resourceCulture);
            }
        }
        
        internal static string Threat_W32_Type {
            get {
                return ResourceManager.GetString("Threat_W32_Type", resourceCulture);
            }
        }
        
        internal static string Threat_W64_Header {
            get {
                return ResourceManager.GetString("Threat_W64_Header", resourceCulture);
            }
        }
        
        internal static string Threat_W64_Info {
            get {
                return ResourceManager.GetString("Threat_W64_Info", resourceCulture);
            }
        }
        
        internal static string Threat_W64_Type {
            get {
                return ResourceManager.GetString("Threat_W64_Type", resourceCulture);
            }
        }
        
        internal static string Threat_W95_Header {
            get {
                return ResourceManager.GetString("Threat_W95_Header", resourceCulture);
            }
        }
        
        internal static string Threat_W95_Info {
            get {
                return ResourceManager.GetString("Threat_W95_Info", resourceCulture);
            }
        }
        
        internal static string Threat_W95_Type {
            get {
                return ResourceManager.GetString("Threat_W95_Type", resourceCulture);
            }
        }
        
        internal static string Threat_W97M_Header {
            get {
                return ResourceManager.GetString("Threat_W97M_Header", resourceCulture);
            }
        }
        
        internal static string Threat_W97M_Info {
            get {
                return ResourceManager.GetString("Threat_W97M_Info", resourceCulture);
            }
        }
        
        internal static string Threat_W97M_Type {
            get {
                return ResourceManager.GetString("Threat_W97M_Type", resourceCulture);
            }
        }
        
        internal static string Threat_Win32_Header {
            get {
                return ResourceManager.GetString("Threat_Win32_Header", resourceCulture);
            }
        }
        
        internal static string Threat_Win32_Info {
            get {
                return ResourceManager.GetString("Threat_Win32_Info", resourceCulture);
            }
        }
        
        internal static string Threat_Win32_Type {
            get {
                return ResourceManager.GetString("Threat_Win32_Type", resourceCulture);
            }
        }
        
        internal static string Threat_Win95_Header {
            get {
                return ResourceManager.GetString("Threat_Win95_Header", resourceCulture);
            }
        }
        
        internal static string Threat_Win95_Info {
            get {
                return ResourceManager.GetString("Threat_Win95_Info", resourceCulture);
            }
        }
        
        internal static string Threat_Win95_Type {
            get {
                return ResourceManager.GetString("Threat_Win95_Type", resourceCulture);
            }
        }
        
        internal static string Threat_WORM_Header {
            get {
                return ResourceManager.GetString("Threat_WORM_Header", resourceCulture);
            }
        }
        
        internal static string Threat_WORM_Info {
            get {
                return ResourceManager.GetString("Threat_WORM_Info", resourceCulture);
            }
        }
        
        internal static string Threat_WORM_Type {
            get {
                return ResourceManager.GetString("Threat_WORM_Type", resourceCulture);
            }
        }
        
        internal static string Threat_X2000M_Header {
            get {
                return ResourceManager.GetString("Threat_X2000M_Header", resourceCulture);
            }
        }
        
        internal static string Threat_X2000M_Info {
            get {
                return ResourceManager.GetString("Threat_X2000M_Info", resourceCulture);
            }
        }
        
        internal static string Threat_X2000M_Type {
            get {
                return ResourceManager.GetString("Threat_X2000M_Type", resourceCulture);
            }
        }
        
        internal static string Threat_X97M_Header {
            get {
                return ResourceManager.GetString("Threat_X97M_Header", resourceCulture);
            }
        }
        
        internal static string Threat_X97M_Info {
            get {
                return ResourceManager.GetString("Threat_X97M_Info", resourceCulture);
            }
        }
        
        internal static string Threat_X97M_Type {
            get {
                return ResourceManager.GetString("Threat_X97M_Type", resourceCulture);
            }
        }
        
        internal static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        internal static string TileBadgeNew {
            get {
                return ResourceManager.GetString("TileBadgeNew", resourceCulture);
            }
        }
        
        internal static string TimeSpanDay1 {
            get {
                return ResourceManager.GetString("TimeSpanDay1", resourceCulture);
            }
        }
        
        internal static string TimeSpanDayMore {
            get {
                return ResourceManager.GetString("TimeSpanDayMore", resourceCulture);
            }
        }
        
        internal static string TimeSpanHour1 {
            get {
                return ResourceManager.GetString("TimeSpanHour1", resourceCulture);
            }
        }
        
        internal static string TimeSpanHourMore {
            get {
                return ResourceManager.GetString("TimeSpanHourMore", resourceCulture);
            }
        }
        
        internal static string TimeSpanMinute1 {
            get {
                return ResourceManager.GetString("TimeSpanMinute1", resourceCulture);
            }
        }
        
        internal static string TimeSpanMinuteMore {
            get {
                return ResourceManager.GetString("TimeSpanMinuteMore", resourceCulture);
            }
        }
        
        internal static string TimeSpanSecond1 {
            get {
                return ResourceManager.GetString("TimeSpanSecond1", resourceCulture);
            }
        }
    }
}
