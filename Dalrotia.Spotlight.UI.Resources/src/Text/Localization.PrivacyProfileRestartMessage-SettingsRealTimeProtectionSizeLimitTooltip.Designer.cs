namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {

        internal static string PrivacyProfileRestartMessage {
            get {
                return ResourceManager.GetString("PrivacyProfileRestartMessage", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileRestoreDefault {
            get {
                return ResourceManager.GetString("PrivacyProfileRestoreDefault", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSelectorTitle {
            get {
                return ResourceManager.GetString("PrivacyProfileSelectorTitle", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleAdvantage1Description {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleAdvantage1Description", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleAdvantage1Title {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleAdvantage1Title", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleAdvantage2Description {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleAdvantage2Description", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleAdvantage2Title {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleAdvantage2Title", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleAdvantage3Description {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleAdvantage3Description", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleAdvantage3Title {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleAdvantage3Title", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleApply {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleApply", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleMode {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleMode", resourceCulture);
            }
        }

        internal static string PrivacyProfileSimpleModeDescription {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleModeDescription", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleSubtitle {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleSubtitle", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSimpleTitle {
            get {
                return ResourceManager.GetString("PrivacyProfileSimpleTitle", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileStatusTitle {
            get {
                return ResourceManager.GetString("PrivacyProfileStatusTitle", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSwitchToCustom {
            get {
                return ResourceManager.GetString("PrivacyProfileSwitchToCustom", resourceCulture);
            }
        }
        
        internal static string PrivacyProfileSwitchToRecommended {
            get {
                return ResourceManager.GetString("PrivacyProfileSwitchToRecommended", resourceCulture);
            }
        }
        
        internal static string PrivacySecureBrowserTileDescription {
            get {
                return ResourceManager.GetString("PrivacySecureBrowserTileDescription", resourceCulture);
            }
        }
        
        internal static string PrivacySecureBrowserTileTitle {
            get {
                return ResourceManager.GetString("PrivacySecureBrowserTileTitle", resourceCulture);
            }
        }
        
        internal static string PrivacyVpnTileDescription {
            get {
                return ResourceManager.GetString("PrivacyVpnTileDescription", resourceCulture);
            }
        }
        
        internal static string PrivacyVpnTileTitle {
            get {
                return ResourceManager.GetString("PrivacyVpnTileTitle", resourceCulture);
            }
        }
        
        internal static string PrivacyWindowsPrivacySettingsTileDescription {
            get {
                return ResourceManager.GetString("PrivacyWindowsPrivacySettingsTileDescription", resourceCulture);
            }
        }
        
        internal static string PrivacyWindowsPrivacySettingsTileTitle {
            get {
                return ResourceManager.GetString("PrivacyWindowsPrivacySettingsTileTitle", resourceCulture);
            }
        }

        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        internal static string ProductTitleFree {
            get {
                return ResourceManager.GetString("ProductTitleFree", resourceCulture);
            }
        }
        
        internal static string QuarantineStatusBarScanInProgressSubtitle {
            get {
                return ResourceManager.GetString("QuarantineStatusBarScanInProgressSubtitle", resourceCulture);
            }
        }
        
        internal static string QuarantineStatusBarScanInProgressTitle {
            get {
                return ResourceManager.GetString("QuarantineStatusBarScanInProgressTitle", resourceCulture);
            }
        }
        
        internal static string QuickActionAdvancedTools {
            get {
                return ResourceManager.GetString("QuickActionAdvancedTools", resourceCulture);
            }
        }
        
        internal static string QuickActionDriverUpdater {
            get {
                return ResourceManager.GetString("QuickActionDriverUpdater", resourceCulture);
            }
        }
        
        internal static string QuickActionDriverUpdaterTooltip {
            get {
                return ResourceManager.GetString("QuickActionDriverUpdaterTooltip", resourceCulture);
            }
        }
        
        internal static string QuickActionDuplicateFinder {
            get {
                return ResourceManager.GetString("QuickActionDuplicateFinder", resourceCulture);
            }
        }
        
        internal static string QuickActionIdentityAssistantBtn {
            get {
                return ResourceManager.GetString("QuickActionIdentityAssistantBtn", resourceCulture);
            }
        }
        
        internal static string QuickActionIdentityAssistantDescription {
            get {
                return ResourceManager.GetString("QuickActionIdentityAssistantDescription", resourceCulture);
            }
        }

        internal static string QuickActionIdentityAssistantTitle {
            get {
                return ResourceManager.GetString("QuickActionIdentityAssistantTitle", resourceCulture);
            }
        }
        
        internal static string QuickActionSmartScan {
            get {
                return ResourceManager.GetString("QuickActionSmartScan", resourceCulture);
            }
        }
        
        internal static string QuickActionVpn {
            get {
                return ResourceManager.GetString("QuickActionVpn", resourceCulture);
            }
        }
        
        internal static string Register {
            get {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }
        
        internal static string ResolveAll {
            get {
                return ResourceManager.GetString("ResolveAll", resourceCulture);
            }
        }
        
        internal static string RestartDialogRestartingText {
            get {
                return ResourceManager.GetString("RestartDialogRestartingText", resourceCulture);
            }
        }
        
        internal static string RestoreBackupLabel {
            get {
                return ResourceManager.GetString("RestoreBackupLabel", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Category {
            get {
                return ResourceManager.GetString("ResultHeader_Category", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Count {
            get {
                return ResourceManager.GetString("ResultHeader_Count", resourceCulture);
            }
        }
        
        internal static string ResultHeader_CurrentState {
            get {
                return ResourceManager.GetString("ResultHeader_CurrentState", resourceCulture);
            }
        }
        
        internal static string ResultHeader_CurrentVersion {
            get {
                return ResourceManager.GetString("ResultHeader_CurrentVersion", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Description {
            get {
                return ResourceManager.GetString("ResultHeader_Description", resourceCulture);
            }
        }
        
        internal static string ResultHeader_FileName {
            get {
                return ResourceManager.GetString("ResultHeader_FileName", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Kind {
            get {
                return ResourceManager.GetString("ResultHeader_Kind", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Name {
            get {
                return ResourceManager.GetString("ResultHeader_Name", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Network {
            get {
                return ResourceManager.GetString("ResultHeader_Network", resourceCulture);
            }
        }

        internal static string ResultHeader_NewState {
            get {
                return ResourceManager.GetString("ResultHeader_NewState", resourceCulture);
            }
        }
        
        internal static string ResultHeader_NewVersion {
            get {
                return ResourceManager.GetString("ResultHeader_NewVersion", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Path {
            get {
                return ResourceManager.GetString("ResultHeader_Path", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Setting {
            get {
                return ResourceManager.GetString("ResultHeader_Setting", resourceCulture);
            }
        }
        
        internal static string ResultHeader_Size {
            get {
                return ResourceManager.GetString("ResultHeader_Size", resourceCulture);
            }
        }
        
        internal static string ResultHeader_ThreatName {
            get {
                return ResourceManager.GetString("ResultHeader_ThreatName", resourceCulture);
            }
        }
        
        internal static string ResultOverviewBackBtnLabel {
            get {
                return ResourceManager.GetString("ResultOverviewBackBtnLabel", resourceCulture);
            }
        }
        
        internal static string ResultOverviewFixIssuesBtnLabel {
            get {
                return ResourceManager.GetString("ResultOverviewFixIssuesBtnLabel", resourceCulture);
            }
        }
        
        internal static string ResultOverviewShowDetailsBtnLabel {
            get {
                return ResourceManager.GetString("ResultOverviewShowDetailsBtnLabel", resourceCulture);
            }
        }
        
        internal static string ResultOverviewSkipBtnLabel {
            get {
                return ResourceManager.GetString("ResultOverviewSkipBtnLabel", resourceCulture);
            }
        }
        
        internal static string ResultOverviewWelcomePageSkipBtnLabel {
            get {
                return ResourceManager.GetString("ResultOverviewWelcomePageSkipBtnLabel", resourceCulture);
            }
        }
        
        internal static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        internal static string ScannedFiles {
            get {
                return ResourceManager.GetString("ScannedFiles", resourceCulture);
            }
        }
        
        internal static string ScanQueueItemThreatsFound {
            get {
                return ResourceManager.GetString("ScanQueueItemThreatsFound", resourceCulture);
            }
        }
        
        internal static string SchedulerJustCreatedBadge {
            get {
                return ResourceManager.GetString("SchedulerJustCreatedBadge", resourceCulture);
            }
        }
        
        internal static string SchedulerJustScheduledBadge {
            get {
                return ResourceManager.GetString("SchedulerJustScheduledBadge", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameAvProfileCustom {
            get {
                return ResourceManager.GetString("SchedulerProfileNameAvProfileCustom", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameCustom {
            get {
                return ResourceManager.GetString("SchedulerProfileNameCustom", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameFull {
            get {
                return ResourceManager.GetString("SchedulerProfileNameFull", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameLocalDrives {
            get {
                return ResourceManager.GetString("SchedulerProfileNameLocalDrives", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameLocalHardDrives {
            get {
                return ResourceManager.GetString("SchedulerProfileNameLocalHardDrives", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameMyDocuments {
            get {
                return ResourceManager.GetString("SchedulerProfileNameMyDocuments", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameProcesses {
            get {
                return ResourceManager.GetString("SchedulerProfileNameProcesses", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameQuick {
            get {
                return ResourceManager.GetString("SchedulerProfileNameQuick", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameRemovableDrives {
            get {
                return ResourceManager.GetString("SchedulerProfileNameRemovableDrives", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameRootkit {
            get {
                return ResourceManager.GetString("SchedulerProfileNameRootkit", resourceCulture);
            }
        }
        
        internal static string SchedulerProfileNameSystemDir {
            get {
                return ResourceManager.GetString("SchedulerProfileNameSystemDir", resourceCulture);
            }
        }
        
        internal static string SchedulerTimingDaily {
            get {
                return ResourceManager.GetString("SchedulerTimingDaily", resourceCulture);
            }
        }
        
        internal static string SchedulerTimingMonthly {
            get {
                return ResourceManager.GetString("SchedulerTimingMonthly", resourceCulture);
            }
        }
        
        internal static string SchedulerTimingOnDemand {
            get {
                return ResourceManager.GetString("SchedulerTimingOnDemand", resourceCulture);
            }
        }
        
        internal static string SchedulerTimingWeekly {
            get {
                return ResourceManager.GetString("SchedulerTimingWeekly", resourceCulture);
            }
        }
        
        internal static string SecureBrowserConnectionErrorPageOkBtn {
            get {
                return ResourceManager.GetString("SecureBrowserConnectionErrorPageOkBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserConnectionErrorPageSubtitle {
            get {
                return ResourceManager.GetString("SecureBrowserConnectionErrorPageSubtitle", resourceCulture);
            }
        }
        
        internal static string SecureBrowserConnectionErrorPageTitle {
            get {
                return ResourceManager.GetString("SecureBrowserConnectionErrorPageTitle", resourceCulture);
            }
        }
        
        internal static string SecureBrowserDonePageNotNowBtn {
            get {
                return ResourceManager.GetString("SecureBrowserDonePageNotNowBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserDonePageOpenBrowserBtn {
            get {
                return ResourceManager.GetString("SecureBrowserDonePageOpenBrowserBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserDonePageSubtitle {
            get {
                return ResourceManager.GetString("SecureBrowserDonePageSubtitle", resourceCulture);
            }
        }
        
        internal static string SecureBrowserDonePageTitle {
            get {
                return ResourceManager.GetString("SecureBrowserDonePageTitle", resourceCulture);
            }
        }
        
        internal static string SecureBrowserGenericErrorPageCancelBtn {
            get {
                return ResourceManager.GetString("SecureBrowserGenericErrorPageCancelBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserGenericErrorPageTitle {
            get {
                return ResourceManager.GetString("SecureBrowserGenericErrorPageTitle", resourceCulture);
            }
        }
        
        internal static string SecureBrowserGenericErrorPageTryAgainBtn {
            get {
                return ResourceManager.GetString("SecureBrowserGenericErrorPageTryAgainBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserInstallPageBackBtn {
            get {
                return ResourceManager.GetString("SecureBrowserInstallPageBackBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserInstallPageInstallBtn {
            get {
                return ResourceManager.GetString("SecureBrowserInstallPageInstallBtn", resourceCulture);
            }
        }
        
        internal static string SecureBrowserInstallProgressPageProgressText {
            get {
                return ResourceManager.GetString("SecureBrowserInstallProgressPageProgressText", resourceCulture);
            }
        }
        
        internal static string SecurityAntivirusQuarantineTileDescription {
            get {
                return ResourceManager.GetString("SecurityAntivirusQuarantineTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityAntivirusQuarantineTileTitle {
            get {
                return ResourceManager.GetString("SecurityAntivirusQuarantineTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityAntivirusScanTileDescription {
            get {
                return ResourceManager.GetString("SecurityAntivirusScanTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityAntivirusScanTileTitle {
            get {
                return ResourceManager.GetString("SecurityAntivirusScanTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityAntivirusStatusTileDescription {
            get {
                return ResourceManager.GetString("SecurityAntivirusStatusTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityAntivirusStatusTileTitle {
            get {
                return ResourceManager.GetString("SecurityAntivirusStatusTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityBackupTileDescription {
            get {
                return ResourceManager.GetString("SecurityBackupTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityBackupTileTitle {
            get {
                return ResourceManager.GetString("SecurityBackupTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityBrowserSafetySubtitle {
            get {
                return ResourceManager.GetString("SecurityBrowserSafetySubtitle", resourceCulture);
            }
        }
        
        internal static string SecurityBrowserSafetyTitle {
            get {
                return ResourceManager.GetString("SecurityBrowserSafetyTitle", resourceCulture);
            }
        }
        
        internal static string SecurityExternalAvScanTileDescription {
            get {
                return ResourceManager.GetString("SecurityExternalAvScanTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityExternalAvScanTileTitle {
            get {
                return ResourceManager.GetString("SecurityExternalAvScanTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityExternalAvStatusTileDescription {
            get {
                return ResourceManager.GetString("SecurityExternalAvStatusTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityExternalAvStatusTileTitle {
            get {
                return ResourceManager.GetString("SecurityExternalAvStatusTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityFirewallTileDescription {
            get {
                return ResourceManager.GetString("SecurityFirewallTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityFirewallTileTitle {
            get {
                return ResourceManager.GetString("SecurityFirewallTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityInstallAntivirusTileDescription {
            get {
                return ResourceManager.GetString("SecurityInstallAntivirusTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityInstallAntivirusTileTitle {
            get {
                return ResourceManager.GetString("SecurityInstallAntivirusTileTitle", resourceCulture);
            }
        }
        
        internal static string SecurityNcpTileDescription {
            get {
                return ResourceManager.GetString("SecurityNcpTileDescription", resourceCulture);
            }
        }
        
        internal static string SecurityNcpTileTitle {
            get {
                return ResourceManager.GetString("SecurityNcpTileTitle", resourceCulture);
            }
        }
        
        internal static string SecuritySoftwareUpdaterTileDescription {
            get {
                return ResourceManager.GetString("SecuritySoftwareUpdaterTileDescription", resourceCulture);
            }
        }
        
        internal static string SecuritySoftwareUpdaterTileTitle {
            get {
                return ResourceManager.GetString("SecuritySoftwareUpdaterTileTitle", resourceCulture);
            }
        }
        
        internal static string SettingsAppearance {
            get {
                return ResourceManager.GetString("SettingsAppearance", resourceCulture);
            }
        }
        
        internal static string SettingsGeneralLogFileSizeDescription {
            get {
                return ResourceManager.GetString("SettingsGeneralLogFileSizeDescription", resourceCulture);
            }
        }
        
        internal static string SettingsGeneralLogFileSizeInputLabel {
            get {
                return ResourceManager.GetString("SettingsGeneralLogFileSizeInputLabel", resourceCulture);
            }
        }
        
        internal static string SettingsGeneralLogFileSizeSubTitle {
            get {
                return ResourceManager.GetString("SettingsGeneralLogFileSizeSubTitle", resourceCulture);
            }
        }
        
        internal static string SettingsGeneralTitle {
            get {
                return ResourceManager.GetString("SettingsGeneralTitle", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantDescription {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantDescription", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantManage {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantManage", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantMonitoringDescription {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantMonitoringDescription", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantMonitoringIsOff {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantMonitoringIsOff", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantMonitoringIsOn {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantMonitoringIsOn", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantOff {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantOff", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantOn {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantOn", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantSmartScanDescription {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantSmartScanDescription", resourceCulture);
            }
        }
        
        internal static string SettingsIdentityAssistantSmartScanTitle {
            get {
                return ResourceManager.GetString("SettingsIdentityAssistantSmartScanTitle", resourceCulture);
            }
        }
        
        internal static string SettingsLanguage {
            get {
                return ResourceManager.GetString("SettingsLanguage", resourceCulture);
            }
        }
        
        internal static string SettingsLogDescription {
            get {
                return ResourceManager.GetString("SettingsLogDescription", resourceCulture);
            }
        }
        
        internal static string SettingsLogLevel_Debug {
            get {
                return ResourceManager.GetString("SettingsLogLevel_Debug", resourceCulture);
            }
        }
        
        internal static string SettingsLogLevel_Info {
            get {
                return ResourceManager.GetString("SettingsLogLevel_Info", resourceCulture);
            }
        }
        
        internal static string SettingsLogLevel_Off {
            get {
                return ResourceManager.GetString("SettingsLogLevel_Off", resourceCulture);
            }
        }
        
        internal static string SettingsLogLevel_Warning {
            get {
                return ResourceManager.GetString("SettingsLogLevel_Warning", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_General {
            get {
                return ResourceManager.GetString("SettingsMenuItem_General", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_IdentityAssistant {
            get {
                return ResourceManager.GetString("SettingsMenuItem_IdentityAssistant", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_LanguageAndAppearance {
            get {
                return ResourceManager.GetString("SettingsMenuItem_LanguageAndAppearance", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_Log {
            get {
                return ResourceManager.GetString("SettingsMenuItem_Log", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_Performance {
            get {
                return ResourceManager.GetString("SettingsMenuItem_Performance", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_Privacy {
            get {
                return ResourceManager.GetString("SettingsMenuItem_Privacy", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_Security {
            get {
                return ResourceManager.GetString("SettingsMenuItem_Security", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_SoftwareUpdater {
            get {
                return ResourceManager.GetString("SettingsMenuItem_SoftwareUpdater", resourceCulture);
            }
        }
        
        internal static string SettingsMenuItem_Update {
            get {
                return ResourceManager.GetString("SettingsMenuItem_Update", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesChildOption1 {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesChildOption1", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesChildOption1Tooltip {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesChildOption1Tooltip", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesChildOption2 {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesChildOption2", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesChildOption2Tooltip {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesChildOption2Tooltip", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesLimitRecursionDepth {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesLimitRecursionDepth", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesLimitRecursionDepthTooltip {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesLimitRecursionDepthTooltip", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesParentOption {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesParentOption", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanArchivesTitle {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanArchivesTitle", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanFilesOption1 {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanFilesOption1", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanFilesOption1Tooltip {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanFilesOption1Tooltip", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanFilesOption2 {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanFilesOption2", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanFilesTitle {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanFilesTitle", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanScreenDetails {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanScreenDetails", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanScreenTitle {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanScreenTitle", resourceCulture);
            }
        }
        
        internal static string SettingsOnDemandScanTitle {
            get {
                return ResourceManager.GetString("SettingsOnDemandScanTitle", resourceCulture);
            }
        }
        
        internal static string SettingsProtectionAdvancedProtectionTitle {
            get {
                return ResourceManager.GetString("SettingsProtectionAdvancedProtectionTitle", resourceCulture);
            }
        }
        
        internal static string SettingsProtectionOptionsTitle {
            get {
                return ResourceManager.GetString("SettingsProtectionOptionsTitle", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionArchivesCustomize {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionArchivesCustomize", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionArchivesDesc {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionArchivesDesc", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionArchivesLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionArchivesLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionDrivesLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionDrivesLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionExtensionListAddBtn {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionExtensionListAddBtn", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionExtensionListResetBtn {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionExtensionListResetBtn", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionExtensionListSaveBtn {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionExtensionListSaveBtn", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionExtensionListSubtitle {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionExtensionListSubtitle", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionExtensionListTextboxDefault {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionExtensionListTextboxDefault", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionExtensionListTitle {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionExtensionListTitle", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionFilesDesc {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionFilesDesc", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionFilesLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionFilesLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionFilesLimitTooltip {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionFilesLimitTooltip", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionManageExtensionsLink {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionManageExtensionsLink", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionMenuOption {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionMenuOption", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionNetworkDrivesDesc {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionNetworkDrivesDesc", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionRecursionLimitTooltip {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionRecursionLimitTooltip", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionScanArchivesLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionScanArchivesLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionScanDrivesLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionScanDrivesLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionScanFileSizeLimitLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionScanFileSizeLimitLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionScanFilesLimitLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionScanFilesLimitLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionScanRecursionLimitLabel {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionScanRecursionLimitLabel", resourceCulture);
            }
        }
        
        internal static string SettingsRealTimeProtectionSizeLimitTooltip {
            get {
                return ResourceManager.GetString("SettingsRealTimeProtectionSizeLimitTooltip", resourceCulture);
            }
        }
    }
}
