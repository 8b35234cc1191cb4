namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {
        
        internal static string AVStatusBannerFree {
            get {
                return ResourceManager.GetString("AVStatusBannerFree", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerFreeButton {
            get {
                return ResourceManager.GetString("AVStatusBannerFreeButton", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerFreeEpSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerFreeEpSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerFreeSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerFreeSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerFreeTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerFreeTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerGuardOffSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerGuardOffSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerGuardOffTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerGuardOffTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerMailGuardOffSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerMailGuardOffSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerMailGuardOffTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerMailGuardOffTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerModulesOffSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerModulesOffSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerModulesOffTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerModulesOffTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerPaidTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerPaidTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerProtectionOffButton {
            get {
                return ResourceManager.GetString("AVStatusBannerProtectionOffButton", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerProtectionOffSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerProtectionOffSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerProtectionOffTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerProtectionOffTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerRansomwareOffSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerRansomwareOffSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerRansomwareOffTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerRansomwareOffTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerWebGuardOffSubtitle {
            get {
                return ResourceManager.GetString("AVStatusBannerWebGuardOffSubtitle", resourceCulture);
            }
        }
        
        internal static string AVStatusBannerWebGuardOffTitle {
            get {
                return ResourceManager.GetString("AVStatusBannerWebGuardOffTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusGuardDesc {
            get {
                return ResourceManager.GetString("AVStatusGuardDesc", resourceCulture);
            }
        }
        
        internal static string AVStatusGuardTitle {
            get {
                return ResourceManager.GetString("AVStatusGuardTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusMailGuardDesc {
            get {
                return ResourceManager.GetString("AVStatusMailGuardDesc", resourceCulture);
            }
        }
        
        internal static string AVStatusMailGuardTitle {
            get {
                return ResourceManager.GetString("AVStatusMailGuardTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusMailGuardTurnOffWarning {
            get {
                return ResourceManager.GetString("AVStatusMailGuardTurnOffWarning", resourceCulture);
            }
        }

        internal static string AVStatusModuleDisabled {
            get {
                return ResourceManager.GetString("AVStatusModuleDisabled", resourceCulture);
            }
        }

        internal static string AVStatusModuleNotInstalled {
            get {
                return ResourceManager.GetString("AVStatusModuleNotInstalled", resourceCulture);
            }
        }

        internal static string AVStatusModuleOff {
            get {
                return ResourceManager.GetString("AVStatusModuleOff", resourceCulture);
            }
        }
        
        internal static string AVStatusModuleOn {
            get {
                return ResourceManager.GetString("AVStatusModuleOn", resourceCulture);
            }
        }

        internal static string AVStatusRansomwareDesc {
            get {
                return ResourceManager.GetString("AVStatusRansomwareDesc", resourceCulture);
            }
        }

        internal static string AVStatusRansomwareTitle {
            get {
                return ResourceManager.GetString("AVStatusRansomwareTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusRansomwareTurnOffWarning {
            get {
                return ResourceManager.GetString("AVStatusRansomwareTurnOffWarning", resourceCulture);
            }
        }

        internal static string AvStatusTurnOffMessage {
            get {
                return ResourceManager.GetString("AvStatusTurnOffMessage", resourceCulture);
            }
        }
        
        internal static string AVStatusWebGuardDesc {
            get {
                return ResourceManager.GetString("AVStatusWebGuardDesc", resourceCulture);
            }
        }
        
        internal static string AVStatusWebGuardTitle {
            get {
                return ResourceManager.GetString("AVStatusWebGuardTitle", resourceCulture);
            }
        }
        
        internal static string AVStatusWebGuardTurnOffWarning {
            get {
                return ResourceManager.GetString("AVStatusWebGuardTurnOffWarning", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string BackBtnLabel {
            get {
                return ResourceManager.GetString("BackBtnLabel", resourceCulture);
            }
        }
        
        internal static string BackgroundScanDescription {
            get {
                return ResourceManager.GetString("BackgroundScanDescription", resourceCulture);
            }
        }
        
        internal static string BackupCreateBtnLabel {
            get {
                return ResourceManager.GetString("BackupCreateBtnLabel", resourceCulture);
            }
        }
        
        internal static string BackupDashboardTitle {
            get {
                return ResourceManager.GetString("BackupDashboardTitle", resourceCulture);
            }
        }
        
        internal static string BackupFeatureName {
            get {
                return ResourceManager.GetString("BackupFeatureName", resourceCulture);
            }
        }
        
        internal static string BackupLandingPageCreateBackup {
            get {
                return ResourceManager.GetString("BackupLandingPageCreateBackup", resourceCulture);
            }
        }
        
        internal static string BackupLandingPageCreateBackupDesc {
            get {
                return ResourceManager.GetString("BackupLandingPageCreateBackupDesc", resourceCulture);
            }
        }
        
        internal static string BackupLandingPageRestoreBackup {
            get {
                return ResourceManager.GetString("BackupLandingPageRestoreBackup", resourceCulture);
            }
        }
        
        internal static string BackupLandingPageRestoreBackupDesc {
            get {
                return ResourceManager.GetString("BackupLandingPageRestoreBackupDesc", resourceCulture);
            }
        }
        
        internal static string BackupLandingPageTitle {
            get {
                return ResourceManager.GetString("BackupLandingPageTitle", resourceCulture);
            }
        }
        
        internal static string BackupLastRunLabel {
            get {
                return ResourceManager.GetString("BackupLastRunLabel", resourceCulture);
            }
        }
        
        internal static string BackupListMoreTooltip {
            get {
                return ResourceManager.GetString("BackupListMoreTooltip", resourceCulture);
            }
        }
        
        internal static string BackupProfileDelete {
            get {
                return ResourceManager.GetString("BackupProfileDelete", resourceCulture);
            }
        }
        
        internal static string BackupProfileEdit {
            get {
                return ResourceManager.GetString("BackupProfileEdit", resourceCulture);
            }
        }
        
        internal static string BackupProfileRestore {
            get {
                return ResourceManager.GetString("BackupProfileRestore", resourceCulture);
            }
        }
        
        internal static string BackupRestoreBackupLabel {
            get {
                return ResourceManager.GetString("BackupRestoreBackupLabel", resourceCulture);
            }
        }
        
        internal static string BackupTableHeaderAction {
            get {
                return ResourceManager.GetString("BackupTableHeaderAction", resourceCulture);
            }
        }
        
        internal static string BackupTableHeaderName {
            get {
                return ResourceManager.GetString("BackupTableHeaderName", resourceCulture);
            }
        }
        
        internal static string BackupTableHeaderSchedule {
            get {
                return ResourceManager.GetString("BackupTableHeaderSchedule", resourceCulture);
            }
        }
        
        internal static string BasicRangeErrorTemplate {
            get {
                return ResourceManager.GetString("BasicRangeErrorTemplate", resourceCulture);
            }
        }
        
        internal static string BetaBadgeText {
            get {
                return ResourceManager.GetString("BetaBadgeText", resourceCulture);
            }
        }
        
        internal static string BetaBadgeTooltip {
            get {
                return ResourceManager.GetString("BetaBadgeTooltip", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_CancelButton {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_CancelButton", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_CloseButton {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_CloseButton", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_ConfirmationCloseButton {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_ConfirmationCloseButton", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_ConfirmationDesc {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_ConfirmationDesc", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_ConfirmationTitle {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_ConfirmationTitle", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_Desc {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_Desc", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_DomainUnblockedFurtherSteps {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_DomainUnblockedFurtherSteps", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_DomainUnblockedResultTitle {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_DomainUnblockedResultTitle", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_Title {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_Title", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_UnblockButton {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_UnblockButton", resourceCulture);
            }
        }
        
        internal static string BlockedDomainNotification_URL {
            get {
                return ResourceManager.GetString("BlockedDomainNotification_URL", resourceCulture);
            }
        }
        
        internal static string BrowseFolderDialogTitle {
            get {
                return ResourceManager.GetString("BrowseFolderDialogTitle", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string CancelFirstSmartScanConfirmation {
            get {
                return ResourceManager.GetString("CancelFirstSmartScanConfirmation", resourceCulture);
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        internal static string CloseRunningApplicationForFixing {
            get {
                return ResourceManager.GetString("CloseRunningApplicationForFixing", resourceCulture);
            }
        }
        
        internal static string ColorSchemeBright {
            get {
                return ResourceManager.GetString("ColorSchemeBright", resourceCulture);
            }
        }
        
        internal static string ColorSchemeDark {
            get {
                return ResourceManager.GetString("ColorSchemeDark", resourceCulture);
            }
        }
        
        internal static string ConnectionErrorText {
            get {
                return ResourceManager.GetString("ConnectionErrorText", resourceCulture);
            }
        }
        
        internal static string CouldNotAddExtensionToRtpExtensionList {
            get {
                return ResourceManager.GetString("CouldNotAddExtensionToRtpExtensionList", resourceCulture);
            }
        }
        
        internal static string CouldNotShredFileOrFolder {
            get {
                return ResourceManager.GetString("CouldNotShredFileOrFolder", resourceCulture);
            }
        }
        
        internal static string CountryIndia {
            get {
                return ResourceManager.GetString("CountryIndia", resourceCulture);
            }
        }
        
        internal static string CryptoDisableButtonText {
            get {
                return ResourceManager.GetString("CryptoDisableButtonText", resourceCulture);
            }
        }
        
        internal static string CryptoEarnedTodayTitle {
            get {
                return ResourceManager.GetString("CryptoEarnedTodayTitle", resourceCulture);
            }
        }
        
        internal static string CryptoEarningPotentialTemplate {
            get {
                return ResourceManager.GetString("CryptoEarningPotentialTemplate", resourceCulture);
            }
        }
        
        internal static string CryptoEarningPotentialTitle {
            get {
                return ResourceManager.GetString("CryptoEarningPotentialTitle", resourceCulture);
            }
        }
        
        internal static string CryptoEarningPotentialTooltip {
            get {
                return ResourceManager.GetString("CryptoEarningPotentialTooltip", resourceCulture);
            }
        }
        
        internal static string CryptoEnableButtonText {
            get {
                return ResourceManager.GetString("CryptoEnableButtonText", resourceCulture);
            }
        }
        
        internal static string CryptoFeatureName {
            get {
                return ResourceManager.GetString("CryptoFeatureName", resourceCulture);
            }
        }
        
        internal static string CryptoGetStartedButtonText {
            get {
                return ResourceManager.GetString("CryptoGetStartedButtonText", resourceCulture);
            }
        }
        
        internal static string CryptoGPUTitle {
            get {
                return ResourceManager.GetString("CryptoGPUTitle", resourceCulture);
            }
        }
        
        internal static string CryptoHashRateCalculating {
            get {
                return ResourceManager.GetString("CryptoHashRateCalculating", resourceCulture);
            }
        }
        
        internal static string CryptoHashRateTemplate {
            get {
                return ResourceManager.GetString("CryptoHashRateTemplate", resourceCulture);
            }
        }
        
        internal static string CryptoHashRateTitle {
            get {
                return ResourceManager.GetString("CryptoHashRateTitle", resourceCulture);
            }
        }
        
        internal static string CryptoHashRateTooltip {
            get {
                return ResourceManager.GetString("CryptoHashRateTooltip", resourceCulture);
            }
        }
        
        internal static string CryptoHowItWorks {
            get {
                return ResourceManager.GetString("CryptoHowItWorks", resourceCulture);
            }
        }
        
        internal static string CryptoIsDisabledStatusTitle {
            get {
                return ResourceManager.GetString("CryptoIsDisabledStatusTitle", resourceCulture);
            }
        }
        
        internal static string CryptoIsEnabledStatusSubtitle {
            get {
                return ResourceManager.GetString("CryptoIsEnabledStatusSubtitle", resourceCulture);
            }
        }
        
        internal static string CryptoIsEnabledStatusTitle {
            get {
                return ResourceManager.GetString("CryptoIsEnabledStatusTitle", resourceCulture);
            }
        }
        
        internal static string CryptoIsPausedStatusSubtitle {
            get {
                return ResourceManager.GetString("CryptoIsPausedStatusSubtitle", resourceCulture);
            }
        }
        
        internal static string CryptoIsPausedStatusTitle {
            get {
                return ResourceManager.GetString("CryptoIsPausedStatusTitle", resourceCulture);
            }
        }
        
        internal static string CryptoLearnMore {
            get {
                return ResourceManager.GetString("CryptoLearnMore", resourceCulture);
            }
        }
        
        internal static string CryptoMiningDisabledDescription {
            get {
                return ResourceManager.GetString("CryptoMiningDisabledDescription", resourceCulture);
            }
        }
        
        internal static string CryptoMiningDisabledTitle {
            get {
                return ResourceManager.GetString("CryptoMiningDisabledTitle", resourceCulture);
            }
        }
        
        internal static string CryptoMyStatsSubtitle {
            get {
                return ResourceManager.GetString("CryptoMyStatsSubtitle", resourceCulture);
            }
        }
        
        internal static string CryptoMyStatsTitle {
            get {
                return ResourceManager.GetString("CryptoMyStatsTitle", resourceCulture);
            }
        }
        
        internal static string CryptoMyWalletSubtitle {
            get {
                return ResourceManager.GetString("CryptoMyWalletSubtitle", resourceCulture);
            }
        }
        
        internal static string CryptoMyWalletTitle {
            get {
                return ResourceManager.GetString("CryptoMyWalletTitle", resourceCulture);
            }
        }
        
        internal static string CryptoNextPayoutTitle {
            get {
                return ResourceManager.GetString("CryptoNextPayoutTitle", resourceCulture);
            }
        }
        
        internal static string CryptoNextPayoutTooltip {
            get {
                return ResourceManager.GetString("CryptoNextPayoutTooltip", resourceCulture);
            }
        }
        
        internal static string CryptoNotCompatibleGpu {
            get {
                return ResourceManager.GetString("CryptoNotCompatibleGpu", resourceCulture);
            }
        }
        
        internal static string CryptoNotCompatibleReason {
            get {
                return ResourceManager.GetString("CryptoNotCompatibleReason", resourceCulture);
            }
        }
        
        internal static string CryptoNotCompatibleSystem {
            get {
                return ResourceManager.GetString("CryptoNotCompatibleSystem", resourceCulture);
            }
        }
        
        internal static string CryptoNotCompatibleTitle {
            get {
                return ResourceManager.GetString("CryptoNotCompatibleTitle", resourceCulture);
            }
        }
        
        internal static string CryptoOpenMyWalletButtonText {
            get {
                return ResourceManager.GetString("CryptoOpenMyWalletButtonText", resourceCulture);
            }
        }
        
        internal static string CryptoOpenWalletButtonText {
            get {
                return ResourceManager.GetString("CryptoOpenWalletButtonText", resourceCulture);
            }
        }
        
        internal static string CryptoSelectTurnOffDuration {
            get {
                return ResourceManager.GetString("CryptoSelectTurnOffDuration", resourceCulture);
            }
        }
        
        internal static string CryptoSendFeedback {
            get {
                return ResourceManager.GetString("CryptoSendFeedback", resourceCulture);
            }
        }
        
        internal static string CryptoStartAdvantage1Description {
            get {
                return ResourceManager.GetString("CryptoStartAdvantage1Description", resourceCulture);
            }
        }
        
        internal static string CryptoStartAdvantage1Title {
            get {
                return ResourceManager.GetString("CryptoStartAdvantage1Title", resourceCulture);
            }
        }
        
        internal static string CryptoStartAdvantage2Description {
            get {
                return ResourceManager.GetString("CryptoStartAdvantage2Description", resourceCulture);
            }
        }
        
        internal static string CryptoStartAdvantage2Title {
            get {
                return ResourceManager.GetString("CryptoStartAdvantage2Title", resourceCulture);
            }
        }
        
        internal static string CryptoStartAdvantage3Description {
            get {
                return ResourceManager.GetString("CryptoStartAdvantage3Description", resourceCulture);
            }
        }
        
        internal static string CryptoStartAdvantage3Title {
            get {
                return ResourceManager.GetString("CryptoStartAdvantage3Title", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq1Answer {
            get {
                return ResourceManager.GetString("CryptoStartFaq1Answer", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq1Question {
            get {
                return ResourceManager.GetString("CryptoStartFaq1Question", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq2Answer {
            get {
                return ResourceManager.GetString("CryptoStartFaq2Answer", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq2Question {
            get {
                return ResourceManager.GetString("CryptoStartFaq2Question", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq3Answer {
            get {
                return ResourceManager.GetString("CryptoStartFaq3Answer", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq3Question {
            get {
                return ResourceManager.GetString("CryptoStartFaq3Question", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq4Answer {
            get {
                return ResourceManager.GetString("CryptoStartFaq4Answer", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq4Question {
            get {
                return ResourceManager.GetString("CryptoStartFaq4Question", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq5Answer {
            get {
                return ResourceManager.GetString("CryptoStartFaq5Answer", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaq5Question {
            get {
                return ResourceManager.GetString("CryptoStartFaq5Question", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaqMoreAnswer {
            get {
                return ResourceManager.GetString("CryptoStartFaqMoreAnswer", resourceCulture);
            }
        }
        
        internal static string CryptoStartFaqMoreQuestion {
            get {
                return ResourceManager.GetString("CryptoStartFaqMoreQuestion", resourceCulture);
            }
        }
        
        internal static string CryptoThankYouForParticipation {
            get {
                return ResourceManager.GetString("CryptoThankYouForParticipation", resourceCulture);
            }
        }
        
        internal static string CryptoTotalBalanceTitle {
            get {
                return ResourceManager.GetString("CryptoTotalBalanceTitle", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOff {
            get {
                return ResourceManager.GetString("CryptoTurnOff", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOffFor1h {
            get {
                return ResourceManager.GetString("CryptoTurnOffFor1h", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOffFor24h {
            get {
                return ResourceManager.GetString("CryptoTurnOffFor24h", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOffFor4h {
            get {
                return ResourceManager.GetString("CryptoTurnOffFor4h", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOffFor8h {
            get {
                return ResourceManager.GetString("CryptoTurnOffFor8h", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOffUnlimited {
            get {
                return ResourceManager.GetString("CryptoTurnOffUnlimited", resourceCulture);
            }
        }
        
        internal static string CryptoTurnOffUntilRestart {
            get {
                return ResourceManager.GetString("CryptoTurnOffUntilRestart", resourceCulture);
            }
        }
        
        internal static string CryptoUserAgreement {
            get {
                return ResourceManager.GetString("CryptoUserAgreement", resourceCulture);
            }
        }
        
        internal static string CryptoUserAgreementNote {
            get {
                return ResourceManager.GetString("CryptoUserAgreementNote", resourceCulture);
            }
        }
        
        internal static string CryptoWalletBalanceTemplate {
            get {
                return ResourceManager.GetString("CryptoWalletBalanceTemplate", resourceCulture);
            }
        }
        
        internal static string CryptoYourTotalBalance {
            get {
                return ResourceManager.GetString("CryptoYourTotalBalance", resourceCulture);
            }
        }
        
        internal static string DailyScheduleInfo {
            get {
                return ResourceManager.GetString("DailyScheduleInfo", resourceCulture);
            }
        }
        
        internal static string DashboardAddQuickActionButton {
            get {
                return ResourceManager.GetString("DashboardAddQuickActionButton", resourceCulture);
            }
        }
        
        internal static string DashboardAddQuickActionTitle {
            get {
                return ResourceManager.GetString("DashboardAddQuickActionTitle", resourceCulture);
            }
        }
        
        internal static string DashboardBackgroundScanBtnLabel {
            get {
                return ResourceManager.GetString("DashboardBackgroundScanBtnLabel", resourceCulture);
            }
        }
        
        internal static string DashboardCheckForUpdates {
            get {
                return ResourceManager.GetString("DashboardCheckForUpdates", resourceCulture);
            }
        }
        
        internal static string DashboardLastSmartScan {
            get {
                return ResourceManager.GetString("DashboardLastSmartScan", resourceCulture);
            }
        }
        
        internal static string DashboardLastUpdate {
            get {
                return ResourceManager.GetString("DashboardLastUpdate", resourceCulture);
            }
        }
        
        internal static string DashboardLastUpdateJustNow {
            get {
                return ResourceManager.GetString("DashboardLastUpdateJustNow", resourceCulture);
            }
        }
        
        internal static string DashboardLastUpdateUnknown {
            get {
                return ResourceManager.GetString("DashboardLastUpdateUnknown", resourceCulture);
            }
        }
        
        internal static string DashboardPerformanceLabel {
            get {
                return ResourceManager.GetString("DashboardPerformanceLabel", resourceCulture);
            }
        }
        
        internal static string DashboardPerformanceTooltip {
            get {
                return ResourceManager.GetString("DashboardPerformanceTooltip", resourceCulture);
            }
        }
        
        internal static string DashboardPrivacyLabel {
            get {
                return ResourceManager.GetString("DashboardPrivacyLabel", resourceCulture);
            }
        }
        
        internal static string DashboardPrivacyTooltip {
            get {
                return ResourceManager.GetString("DashboardPrivacyTooltip", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionAdd {
            get {
                return ResourceManager.GetString("DashboardQuickActionAdd", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionCurrent {
            get {
                return ResourceManager.GetString("DashboardQuickActionCurrent", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionFindOutdatedApps {
            get {
                return ResourceManager.GetString("DashboardQuickActionFindOutdatedApps", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionManagePrivacySettings {
            get {
                return ResourceManager.GetString("DashboardQuickActionManagePrivacySettings", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionMenuRemove {
            get {
                return ResourceManager.GetString("DashboardQuickActionMenuRemove", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionMenuReplace {
            get {
                return ResourceManager.GetString("DashboardQuickActionMenuReplace", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionOptimizeDevice {
            get {
                return ResourceManager.GetString("DashboardQuickActionOptimizeDevice", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionStartFullScan {
            get {
                return ResourceManager.GetString("DashboardQuickActionStartFullScan", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionStartQuickScan {
            get {
                return ResourceManager.GetString("DashboardQuickActionStartQuickScan", resourceCulture);
            }
        }
        
        internal static string DashboardQuickActionTurnOnVpn {
            get {
                return ResourceManager.GetString("DashboardQuickActionTurnOnVpn", resourceCulture);
            }
        }
        
        internal static string DashboardReplaceQuickActionButton {
            get {
                return ResourceManager.GetString("DashboardReplaceQuickActionButton", resourceCulture);
            }
        }
        
        internal static string DashboardReplaceQuickActionTitle {
            get {
                return ResourceManager.GetString("DashboardReplaceQuickActionTitle", resourceCulture);
            }
        }
        
        internal static string DashboardResultBtnLabel {
            get {
                return ResourceManager.GetString("DashboardResultBtnLabel", resourceCulture);
            }
        }
        
        internal static string DashboardRunSmartScan {
            get {
                return ResourceManager.GetString("DashboardRunSmartScan", resourceCulture);
            }
        }
        
        internal static string DashboardScheduleScanBtnLabel {
            get {
                return ResourceManager.GetString("DashboardScheduleScanBtnLabel", resourceCulture);
            }
        }
        
        internal static string DashboardSecurityLabel {
            get {
                return ResourceManager.GetString("DashboardSecurityLabel", resourceCulture);
            }
        }
        
        internal static string DashboardSecurityTooltip {
            get {
                return ResourceManager.GetString("DashboardSecurityTooltip", resourceCulture);
            }
        }
        
        internal static string DashboardShowResultDescription {
            get {
                return ResourceManager.GetString("DashboardShowResultDescription", resourceCulture);
            }
        }
        
        internal static string DashboardSmartscanBtnLabel {
            get {
                return ResourceManager.GetString("DashboardSmartscanBtnLabel", resourceCulture);
            }
        }
        
        internal static string DashboardSmartscanDescription {
            get {
                return ResourceManager.GetString("DashboardSmartscanDescription", resourceCulture);
            }
        }
        
        internal static string DashboardSmartscanIsecDescription {
            get {
                return ResourceManager.GetString("DashboardSmartscanIsecDescription", resourceCulture);
            }
        }
        
        internal static string DashboardSmartScanLabel {
            get {
                return ResourceManager.GetString("DashboardSmartScanLabel", resourceCulture);
            }
        }
        
        internal static string DashboardSmartscanRestartDescription {
            get {
                return ResourceManager.GetString("DashboardSmartscanRestartDescription", resourceCulture);
            }
        }
        
        internal static string DashboardSmartscanSpeedupProDescription {
            get {
                return ResourceManager.GetString("DashboardSmartscanSpeedupProDescription", resourceCulture);
            }
        }
        
        internal static string DashboardStateComputerSecure {
            get {
                return ResourceManager.GetString("DashboardStateComputerSecure", resourceCulture);
            }
        }
        
        internal static string DashboardStateFirewallDisabled {
            get {
                return ResourceManager.GetString("DashboardStateFirewallDisabled", resourceCulture);
            }
        }
        
        internal static string DashboardStateFirewallStopped {
            get {
                return ResourceManager.GetString("DashboardStateFirewallStopped", resourceCulture);
            }
        }
        
        internal static string DashboardStateFirewallUnknown {
            get {
                return ResourceManager.GetString("DashboardStateFirewallUnknown", resourceCulture);
            }
        }
        
        internal static string DashboardStateFixIssue {
            get {
                return ResourceManager.GetString("DashboardStateFixIssue", resourceCulture);
            }
        }
        
        internal static string DashboardStateGuardDisabled {
            get {
                return ResourceManager.GetString("DashboardStateGuardDisabled", resourceCulture);
            }
        }
        
        internal static string DashboardStateGuardSnoozed {
            get {
                return ResourceManager.GetString("DashboardStateGuardSnoozed", resourceCulture);
            }
        }
        
        internal static string DashboardStateGuardStopped {
            get {
                return ResourceManager.GetString("DashboardStateGuardStopped", resourceCulture);
            }
        }
        
        internal static string DashboardStateGuardUnknown {
            get {
                return ResourceManager.GetString("DashboardStateGuardUnknown", resourceCulture);
            }
        }
        
        internal static string DashboardStateLicenseError {
            get {
                return ResourceManager.GetString("DashboardStateLicenseError", resourceCulture);
            }
        }
        
        internal static string DashboardStateLicenseErrorButton {
            get {
                return ResourceManager.GetString("DashboardStateLicenseErrorButton", resourceCulture);
            }
        }
        
        internal static string DashboardStateLicenseErrorSubtitle {
            get {
                return ResourceManager.GetString("DashboardStateLicenseErrorSubtitle", resourceCulture);
            }
        }
        
        internal static string DashboardStateLicenseErrorTitle {
            get {
                return ResourceManager.GetString("DashboardStateLicenseErrorTitle", resourceCulture);
            }
        }

        internal static string DashboardStateMailguardDisabled {
            get {
                return ResourceManager.GetString("DashboardStateMailguardDisabled", resourceCulture);
            }
        }
    }
}
