namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {

        internal static string FirewallIpRulesRemoveDialogRemove {
            get {
                return ResourceManager.GetString("FirewallIpRulesRemoveDialogRemove", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesRemoveDialogSubTitle {
            get {
                return ResourceManager.GetString("FirewallIpRulesRemoveDialogSubTitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesRemoveDialogTitle {
            get {
                return ResourceManager.GetString("FirewallIpRulesRemoveDialogTitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesStatus {
            get {
                return ResourceManager.GetString("FirewallIpRulesStatus", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesStatusTooltip {
            get {
                return ResourceManager.GetString("FirewallIpRulesStatusTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesSubTitle {
            get {
                return ResourceManager.GetString("FirewallIpRulesSubTitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesTitle {
            get {
                return ResourceManager.GetString("FirewallIpRulesTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificaitonPotentiallyUnsafeNetworkBlockAll {
            get {
                return ResourceManager.GetString("FirewallNotificaitonPotentiallyUnsafeNetworkBlockAll", resourceCulture);
            }
        }
        
        internal static string FirewallNotificaitonPotentiallyUnsafeNetworkTitle {
            get {
                return ResourceManager.GetString("FirewallNotificaitonPotentiallyUnsafeNetworkTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificaitonPotentiallyUnsafeNetworkTrust {
            get {
                return ResourceManager.GetString("FirewallNotificaitonPotentiallyUnsafeNetworkTrust", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationAppAllowedManageRulesAction {
            get {
                return ResourceManager.GetString("FirewallNotificationAppAllowedManageRulesAction", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationAppAllowedSubtitle {
            get {
                return ResourceManager.GetString("FirewallNotificationAppAllowedSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationAppAllowedTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationAppAllowedTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationAppBlockedManageRulesAction {
            get {
                return ResourceManager.GetString("FirewallNotificationAppBlockedManageRulesAction", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationAppBlockedSubtitle {
            get {
                return ResourceManager.GetString("FirewallNotificationAppBlockedSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationAppBlockedTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationAppBlockedTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationDismissNotificationActionCreateRule {
            get {
                return ResourceManager.GetString("FirewallNotificationDismissNotificationActionCreateRule", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationDismissNotificationDescription {
            get {
                return ResourceManager.GetString("FirewallNotificationDismissNotificationDescription", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationDismissNotificationTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationDismissNotificationTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningAllow {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningAllow", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningAppBlockedNonTrustedDescription {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningAppBlockedNonTrustedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningAppBlockedTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningAppBlockedTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningAppBlockedTrustedDescription {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningAppBlockedTrustedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningAppChangeDetectedDescription {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningAppChangeDetectedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningAppChangeDetectedTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningAppChangeDetectedTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningBlock {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningBlock", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningName {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningName", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningPreviousSeeDetails {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningPreviousSeeDetails", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningPreviousStatus {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningPreviousStatus", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningTrustLevel {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningTrustLevel", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningTrustLevelTooltip {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningTrustLevelTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningTrustLevelTrusted {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningTrustLevelTrusted", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationInitialWarningTrustLevelUnknown {
            get {
                return ResourceManager.GetString("FirewallNotificationInitialWarningTrustLevelUnknown", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedClose {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedClose", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedDescription {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedIpAddress {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedIpAddress", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedSeeDetails {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedSeeDetails", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedStatus {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedStatus", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedStatusBlocked {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedStatusBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedStatusBlockedTooltip {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedStatusBlockedTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationIpBlockedTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationIpBlockedTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationPotentiallyUnsafeNetworkBlockConfirmation {
            get {
                return ResourceManager.GetString("FirewallNotificationPotentiallyUnsafeNetworkBlockConfirmation", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationPotentiallyUnsafeNetworkSubTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationPotentiallyUnsafeNetworkSubTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationTitle", resourceCulture);
            }
        }
        
        internal static string FirewallNotificationWarningTitle {
            get {
                return ResourceManager.GetString("FirewallNotificationWarningTitle", resourceCulture);
            }
        }
        
        internal static string FirewallPrivate {
            get {
                return ResourceManager.GetString("FirewallPrivate", resourceCulture);
            }
        }
        
        internal static string FirewallProfile {
            get {
                return ResourceManager.GetString("FirewallProfile", resourceCulture);
            }
        }
        
        internal static string FirewallPublic {
            get {
                return ResourceManager.GetString("FirewallPublic", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkProfileHeader {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkProfileHeader", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkProfilePrivate {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkProfilePrivate", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkProfilePrivateTooltip {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkProfilePrivateTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkProfilePublic {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkProfilePublic", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkProfilePublicTooltip {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkProfilePublicTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkStatusConnected {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkStatusConnected", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkStatusHeader {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkStatusHeader", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeNetworkStatusNotConnected {
            get {
                return ResourceManager.GetString("FirewallSdkFreeNetworkStatusNotConnected", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeStatusBannerOffSubtitle {
            get {
                return ResourceManager.GetString("FirewallSdkFreeStatusBannerOffSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeStatusBannerOffTitle {
            get {
                return ResourceManager.GetString("FirewallSdkFreeStatusBannerOffTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeWhatDoesFirewallInclude1 {
            get {
                return ResourceManager.GetString("FirewallSdkFreeWhatDoesFirewallInclude1", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeWhatDoesFirewallInclude2 {
            get {
                return ResourceManager.GetString("FirewallSdkFreeWhatDoesFirewallInclude2", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeWhatDoesFirewallInclude3 {
            get {
                return ResourceManager.GetString("FirewallSdkFreeWhatDoesFirewallInclude3", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeWhatDoesFirewallIncludeTitle {
            get {
                return ResourceManager.GetString("FirewallSdkFreeWhatDoesFirewallIncludeTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeWindowsFirewallIsOff {
            get {
                return ResourceManager.GetString("FirewallSdkFreeWindowsFirewallIsOff", resourceCulture);
            }
        }
        
        internal static string FirewallSdkFreeWindowsFirewallIsOn {
            get {
                return ResourceManager.GetString("FirewallSdkFreeWindowsFirewallIsOn", resourceCulture);
            }
        }
        
        internal static string FirewallSdkRemoveAllRulesDialogCancelBtn {
            get {
                return ResourceManager.GetString("FirewallSdkRemoveAllRulesDialogCancelBtn", resourceCulture);
            }
        }
        
        internal static string FirewallSdkRemoveAllRulesDialogRemoveAllBtn {
            get {
                return ResourceManager.GetString("FirewallSdkRemoveAllRulesDialogRemoveAllBtn", resourceCulture);
            }
        }
        
        internal static string FirewallSdkRemoveAllRulesDialogSubtitle {
            get {
                return ResourceManager.GetString("FirewallSdkRemoveAllRulesDialogSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkRemoveAllRulesDialogTitle {
            get {
                return ResourceManager.GetString("FirewallSdkRemoveAllRulesDialogTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusAppRulesCount {
            get {
                return ResourceManager.GetString("FirewallSdkStatusAppRulesCount", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusAppRulesDescription {
            get {
                return ResourceManager.GetString("FirewallSdkStatusAppRulesDescription", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusAppRulesManage {
            get {
                return ResourceManager.GetString("FirewallSdkStatusAppRulesManage", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusAppRulesMore {
            get {
                return ResourceManager.GetString("FirewallSdkStatusAppRulesMore", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusAppRulesTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusAppRulesTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusAppRulesTooltip {
            get {
                return ResourceManager.GetString("FirewallSdkStatusAppRulesTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusBannerOffSubtitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusBannerOffSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusBannerOffTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusBannerOffTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusBannerOnSubtitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusBannerOnSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusBannerOnTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusBannerOnTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusConnectedToTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusConnectedToTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusIntruderProtectionDescription {
            get {
                return ResourceManager.GetString("FirewallSdkStatusIntruderProtectionDescription", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusIntruderProtectionTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusIntruderProtectionTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusIntruderProtectionToolTip {
            get {
                return ResourceManager.GetString("FirewallSdkStatusIntruderProtectionToolTip", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusNoAppRulesDescription {
            get {
                return ResourceManager.GetString("FirewallSdkStatusNoAppRulesDescription", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusNoAppRulesTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusNoAppRulesTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkStatusNotConnectedToTitle {
            get {
                return ResourceManager.GetString("FirewallSdkStatusNotConnectedToTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkTurnOffDialogCancelBtn {
            get {
                return ResourceManager.GetString("FirewallSdkTurnOffDialogCancelBtn", resourceCulture);
            }
        }
        
        internal static string FirewallSdkTurnOffDialogSubtitle {
            get {
                return ResourceManager.GetString("FirewallSdkTurnOffDialogSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkTurnOffDialogTitle {
            get {
                return ResourceManager.GetString("FirewallSdkTurnOffDialogTitle", resourceCulture);
            }
        }
        
        internal static string FirewallSdkTurnOffDialogTurnOffBtn {
            get {
                return ResourceManager.GetString("FirewallSdkTurnOffDialogTurnOffBtn", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsAutomaticallyAllowTrustedApps {
            get {
                return ResourceManager.GetString("FirewallSettingsAutomaticallyAllowTrustedApps", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsAutomaticallyAllowTrustedAppsTooltip {
            get {
                return ResourceManager.GetString("FirewallSettingsAutomaticallyAllowTrustedAppsTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsAutomaticallyBlockIntruders {
            get {
                return ResourceManager.GetString("FirewallSettingsAutomaticallyBlockIntruders", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsConnectionSettingsDescription {
            get {
                return ResourceManager.GetString("FirewallSettingsConnectionSettingsDescription", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsDescription {
            get {
                return ResourceManager.GetString("FirewallSettingsDescription", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsOff {
            get {
                return ResourceManager.GetString("FirewallSettingsOff", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsOn {
            get {
                return ResourceManager.GetString("FirewallSettingsOn", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsTitle {
            get {
                return ResourceManager.GetString("FirewallSettingsTitle", resourceCulture);
            }
        }
        
        internal static string ForewallIpRulesLastModifiedYesterday {
            get {
                return ResourceManager.GetString("ForewallIpRulesLastModifiedYesterday", resourceCulture);
            }
        }
        
        internal static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        internal static string GameBooster_Manage_LastPlayedLabel {
            get {
                return ResourceManager.GetString("GameBooster_Manage_LastPlayedLabel", resourceCulture);
            }
        }
        
        internal static string GameBooster_Manage_NameLabel {
            get {
                return ResourceManager.GetString("GameBooster_Manage_NameLabel", resourceCulture);
            }
        }
        
        internal static string GameBooster_Manage_OptimizationStatusLabel {
            get {
                return ResourceManager.GetString("GameBooster_Manage_OptimizationStatusLabel", resourceCulture);
            }
        }
        
        internal static string GameBooster_Manage_OptimizedCountLabel {
            get {
                return ResourceManager.GetString("GameBooster_Manage_OptimizedCountLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterAddGameLabel {
            get {
                return ResourceManager.GetString("GameBoosterAddGameLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterAddToExclusionConfimration {
            get {
                return ResourceManager.GetString("GameBoosterAddToExclusionConfimration", resourceCulture);
            }
        }
        
        internal static string GameBoosterAddToExclusionConfimrationDescription {
            get {
                return ResourceManager.GetString("GameBoosterAddToExclusionConfimrationDescription", resourceCulture);
            }
        }
        
        internal static string GameBoosterAddToExclusionPopupHeader {
            get {
                return ResourceManager.GetString("GameBoosterAddToExclusionPopupHeader", resourceCulture);
            }
        }
        
        internal static string GameBoosterJustAddedLabel {
            get {
                return ResourceManager.GetString("GameBoosterJustAddedLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterManageLastPlayedLabel {
            get {
                return ResourceManager.GetString("GameBoosterManageLastPlayedLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterMyGamesLabel {
            get {
                return ResourceManager.GetString("GameBoosterMyGamesLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterNameLabel {
            get {
                return ResourceManager.GetString("GameBoosterNameLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterNeverPlayedLabel {
            get {
                return ResourceManager.GetString("GameBoosterNeverPlayedLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterNoGamesPlayed {
            get {
                return ResourceManager.GetString("GameBoosterNoGamesPlayed", resourceCulture);
            }
        }
        
        internal static string GameBoosterNotNowLabel {
            get {
                return ResourceManager.GetString("GameBoosterNotNowLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterOptimizationOffTooltip {
            get {
                return ResourceManager.GetString("GameBoosterOptimizationOffTooltip", resourceCulture);
            }
        }
        
        internal static string GameBoosterOptimizationOnTooltip {
            get {
                return ResourceManager.GetString("GameBoosterOptimizationOnTooltip", resourceCulture);
            }
        }
        
        internal static string GameBoosterOptimizationStatusLabel {
            get {
                return ResourceManager.GetString("GameBoosterOptimizationStatusLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterOptimizedCountLabel {
            get {
                return ResourceManager.GetString("GameBoosterOptimizedCountLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterOptimizedCountToolTip {
            get {
                return ResourceManager.GetString("GameBoosterOptimizedCountToolTip", resourceCulture);
            }
        }
        
        internal static string GameBoosterOptimizeLabel {
            get {
                return ResourceManager.GetString("GameBoosterOptimizeLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterPlayingNowLabel {
            get {
                return ResourceManager.GetString("GameBoosterPlayingNowLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterPlayTooltip {
            get {
                return ResourceManager.GetString("GameBoosterPlayTooltip", resourceCulture);
            }
        }
        
        internal static string GameBoosterPopupKeepLabel {
            get {
                return ResourceManager.GetString("GameBoosterPopupKeepLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterPopupRemoveLabel {
            get {
                return ResourceManager.GetString("GameBoosterPopupRemoveLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterPopupRemoveWarning {
            get {
                return ResourceManager.GetString("GameBoosterPopupRemoveWarning", resourceCulture);
            }
        }
        
        internal static string GameBoosterPopupStartOptimizeInfo {
            get {
                return ResourceManager.GetString("GameBoosterPopupStartOptimizeInfo", resourceCulture);
            }
        }
        
        internal static string GameBoosterPopupTurnOnOptimizeInfo {
            get {
                return ResourceManager.GetString("GameBoosterPopupTurnOnOptimizeInfo", resourceCulture);
            }
        }
        
        internal static string GameBoosterPowerPlanDescription {
            get {
                return ResourceManager.GetString("GameBoosterPowerPlanDescription", resourceCulture);
            }
        }
        
        internal static string GameBoosterPowerPlanName {
            get {
                return ResourceManager.GetString("GameBoosterPowerPlanName", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsAddAppLabel {
            get {
                return ResourceManager.GetString("GameBoosterSettingsAddAppLabel", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsDescription {
            get {
                return ResourceManager.GetString("GameBoosterSettingsDescription", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsExcludedGamesDescription {
            get {
                return ResourceManager.GetString("GameBoosterSettingsExcludedGamesDescription", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsExcludedGamesHeading {
            get {
                return ResourceManager.GetString("GameBoosterSettingsExcludedGamesHeading", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsOptimizePowerPlan {
            get {
                return ResourceManager.GetString("GameBoosterSettingsOptimizePowerPlan", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsOptimizePowerPlanToolTip {
            get {
                return ResourceManager.GetString("GameBoosterSettingsOptimizePowerPlanToolTip", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsOptimizeSystemProcesses {
            get {
                return ResourceManager.GetString("GameBoosterSettingsOptimizeSystemProcesses", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsOptimizeSystemProcessesToolTip {
            get {
                return ResourceManager.GetString("GameBoosterSettingsOptimizeSystemProcessesToolTip", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsOptimizeUserProcesses {
            get {
                return ResourceManager.GetString("GameBoosterSettingsOptimizeUserProcesses", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsOptimizeUserProcessesToolTip {
            get {
                return ResourceManager.GetString("GameBoosterSettingsOptimizeUserProcessesToolTip", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsWhatToOptimize {
            get {
                return ResourceManager.GetString("GameBoosterSettingsWhatToOptimize", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsWhitelistedAppsDescription {
            get {
                return ResourceManager.GetString("GameBoosterSettingsWhitelistedAppsDescription", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsWhitelistedAppsTitle {
            get {
                return ResourceManager.GetString("GameBoosterSettingsWhitelistedAppsTitle", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsWidgetDescription {
            get {
                return ResourceManager.GetString("GameBoosterSettingsWidgetDescription", resourceCulture);
            }
        }
        
        internal static string GameBoosterSettingsWidgetHeading {
            get {
                return ResourceManager.GetString("GameBoosterSettingsWidgetHeading", resourceCulture);
            }
        }
        
        internal static string GameBoosterTurnOnPopup {
            get {
                return ResourceManager.GetString("GameBoosterTurnOnPopup", resourceCulture);
            }
        }
        
        internal static string GenericAddLabel {
            get {
                return ResourceManager.GetString("GenericAddLabel", resourceCulture);
            }
        }
        
        internal static string GenericCancelLabel {
            get {
                return ResourceManager.GetString("GenericCancelLabel", resourceCulture);
            }
        }
        
        internal static string GenericOffText {
            get {
                return ResourceManager.GetString("GenericOffText", resourceCulture);
            }
        }
        
        internal static string GenericOnText {
            get {
                return ResourceManager.GetString("GenericOnText", resourceCulture);
            }
        }
        
        internal static string GenericStartLabel {
            get {
                return ResourceManager.GetString("GenericStartLabel", resourceCulture);
            }
        }
        
        internal static string Great {
            get {
                return ResourceManager.GetString("Great", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroActivate {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroActivate", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroBack {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroBack", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroFaqLink {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroFaqLink", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2Footnotes {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2Footnotes", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2ItemDesc1 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2ItemDesc1", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2ItemDesc2 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2ItemDesc2", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2ItemDesc3 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2ItemDesc3", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2ItemTitle1 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2ItemTitle1", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2ItemTitle2 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2ItemTitle2", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2ItemTitle3 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2ItemTitle3", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView2Title {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView2Title", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item1 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item1", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item2 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item2", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item3 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item3", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item4 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item4", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item5 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item5", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item6 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item6", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item7 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item7", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item8 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item8", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Item9 {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Item9", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIntroView3Title {
            get {
                return ResourceManager.GetString("IdentityAssistantIntroView3Title", resourceCulture);
            }
        }
        
        internal static string IdentityAssistantIssueDetailCTADescription {
            get {
                return ResourceManager.GetString("IdentityAssistantIssueDetailCTADescription", resourceCulture);
            }
        }
    }
}
