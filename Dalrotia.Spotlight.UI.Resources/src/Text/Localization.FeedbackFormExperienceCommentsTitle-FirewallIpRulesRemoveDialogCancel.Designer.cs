namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {
        
        internal static string FeedbackFormExperienceCommentsTitle {
            get {
                return ResourceManager.GetString("FeedbackFormExperienceCommentsTitle", resourceCulture);
            }
        }
        
        internal static string FeedbackFormExperienceSendButton {
            get {
                return ResourceManager.GetString("FeedbackFormExperienceSendButton", resourceCulture);
            }
        }
        
        internal static string FeedbackFormExperienceTitle {
            get {
                return ResourceManager.GetString("FeedbackFormExperienceTitle", resourceCulture);
            }
        }
        
        internal static string FeedbackFormPrivacyNote {
            get {
                return ResourceManager.GetString("FeedbackFormPrivacyNote", resourceCulture);
            }
        }
        
        internal static string FeedbackPopupNotNow {
            get {
                return ResourceManager.GetString("FeedbackPopupNotNow", resourceCulture);
            }
        }
        
        internal static string FeedbackPopupSendFeedback {
            get {
                return ResourceManager.GetString("FeedbackPopupSendFeedback", resourceCulture);
            }
        }
        
        internal static string FeedbackPopupTitle {
            get {
                return ResourceManager.GetString("FeedbackPopupTitle", resourceCulture);
            }
        }
        
        internal static string FileShredderConfirmation {
            get {
                return ResourceManager.GetString("FileShredderConfirmation", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneCanceled {
            get {
                return ResourceManager.GetString("FileShredderDoneCanceled", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFileFailed {
            get {
                return ResourceManager.GetString("FileShredderDoneFileFailed", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFileNotAllowed {
            get {
                return ResourceManager.GetString("FileShredderDoneFileNotAllowed", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFileOrFolderNotFound {
            get {
                return ResourceManager.GetString("FileShredderDoneFileOrFolderNotFound", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFileRenameFailed {
            get {
                return ResourceManager.GetString("FileShredderDoneFileRenameFailed", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFileSystemAttribute {
            get {
                return ResourceManager.GetString("FileShredderDoneFileSystemAttribute", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFolderFailed {
            get {
                return ResourceManager.GetString("FileShredderDoneFolderFailed", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFolderNotAllowed {
            get {
                return ResourceManager.GetString("FileShredderDoneFolderNotAllowed", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFolderRenameFailed {
            get {
                return ResourceManager.GetString("FileShredderDoneFolderRenameFailed", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneFolderSystemAttribute {
            get {
                return ResourceManager.GetString("FileShredderDoneFolderSystemAttribute", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneItemName {
            get {
                return ResourceManager.GetString("FileShredderDoneItemName", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneItemsDeleted {
            get {
                return ResourceManager.GetString("FileShredderDoneItemsDeleted", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneStatus {
            get {
                return ResourceManager.GetString("FileShredderDoneStatus", resourceCulture);
            }
        }
        
        internal static string FileShredderDoneTitle {
            get {
                return ResourceManager.GetString("FileShredderDoneTitle", resourceCulture);
            }
        }
        
        internal static string FileShredderDragAndDropHere {
            get {
                return ResourceManager.GetString("FileShredderDragAndDropHere", resourceCulture);
            }
        }
        
        internal static string FileShredderIntroDescription {
            get {
                return ResourceManager.GetString("FileShredderIntroDescription", resourceCulture);
            }
        }
        
        internal static string FileShredderIntroTitle {
            get {
                return ResourceManager.GetString("FileShredderIntroTitle", resourceCulture);
            }
        }
        
        internal static string FileShredderProgressTitle {
            get {
                return ResourceManager.GetString("FileShredderProgressTitle", resourceCulture);
            }
        }
        
        internal static string FileShredderSelectionAddFiles {
            get {
                return ResourceManager.GetString("FileShredderSelectionAddFiles", resourceCulture);
            }
        }
        
        internal static string FileShredderSelectionAddFolders {
            get {
                return ResourceManager.GetString("FileShredderSelectionAddFolders", resourceCulture);
            }
        }
        
        internal static string FileShredderSelectionNoFiles {
            get {
                return ResourceManager.GetString("FileShredderSelectionNoFiles", resourceCulture);
            }
        }
        
        internal static string FileShredderSelectionShred {
            get {
                return ResourceManager.GetString("FileShredderSelectionShred", resourceCulture);
            }
        }
        
        internal static string FileShredderSelectionTitle {
            get {
                return ResourceManager.GetString("FileShredderSelectionTitle", resourceCulture);
            }
        }
        
        internal static string FileTypeArchiveDescription {
            get {
                return ResourceManager.GetString("FileTypeArchiveDescription", resourceCulture);
            }
        }
        
        internal static string FileTypeArchiveName {
            get {
                return ResourceManager.GetString("FileTypeArchiveName", resourceCulture);
            }
        }
        
        internal static string FileTypeAudioDescription {
            get {
                return ResourceManager.GetString("FileTypeAudioDescription", resourceCulture);
            }
        }
        
        internal static string FileTypeAudioName {
            get {
                return ResourceManager.GetString("FileTypeAudioName", resourceCulture);
            }
        }
        
        internal static string FileTypeDocumentDescription {
            get {
                return ResourceManager.GetString("FileTypeDocumentDescription", resourceCulture);
            }
        }
        
        internal static string FileTypeDocumentName {
            get {
                return ResourceManager.GetString("FileTypeDocumentName", resourceCulture);
            }
        }
        
        internal static string FileTypeGraphicDescription {
            get {
                return ResourceManager.GetString("FileTypeGraphicDescription", resourceCulture);
            }
        }
        
        internal static string FileTypeGraphicName {
            get {
                return ResourceManager.GetString("FileTypeGraphicName", resourceCulture);
            }
        }
        
        internal static string FileTypeOtherDescription {
            get {
                return ResourceManager.GetString("FileTypeOtherDescription", resourceCulture);
            }
        }
        
        internal static string FileTypeOtherName {
            get {
                return ResourceManager.GetString("FileTypeOtherName", resourceCulture);
            }
        }
        
        internal static string FileTypeVideoDescription {
            get {
                return ResourceManager.GetString("FileTypeVideoDescription", resourceCulture);
            }
        }
        
        internal static string FileTypeVideoName {
            get {
                return ResourceManager.GetString("FileTypeVideoName", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogAddBtn {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogAddBtn", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogAppName {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogAppName", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogAppStatus {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogAppStatus", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogCancelBtn {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogCancelBtn", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogDescription {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogDescription", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogStatusPleaseSelect {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogStatusPleaseSelect", resourceCulture);
            }
        }
        
        internal static string FirewallAddAppRuleDialogTitle {
            get {
                return ResourceManager.GetString("FirewallAddAppRuleDialogTitle", resourceCulture);
            }
        }
        
        internal static string FirewallAdvancedSettings {
            get {
                return ResourceManager.GetString("FirewallAdvancedSettings", resourceCulture);
            }
        }
        
        internal static string FirewallAllowAppConfirmationDialogAllowButton {
            get {
                return ResourceManager.GetString("FirewallAllowAppConfirmationDialogAllowButton", resourceCulture);
            }
        }
        
        internal static string FirewallAllowAppConfirmationDialogCancelButton {
            get {
                return ResourceManager.GetString("FirewallAllowAppConfirmationDialogCancelButton", resourceCulture);
            }
        }
        
        internal static string FirewallAllowAppConfirmationSubTitle {
            get {
                return ResourceManager.GetString("FirewallAllowAppConfirmationSubTitle", resourceCulture);
            }
        }
        
        internal static string FirewallAllowAppConfirmationTitle {
            get {
                return ResourceManager.GetString("FirewallAllowAppConfirmationTitle", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsBackBtn {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsBackBtn", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsBreadCrumb {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsBreadCrumb", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsCertificateSubject {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsCertificateSubject", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsCertificateSubjectTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsCertificateSubjectTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsCommandLine {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsCommandLine", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsCommandLineTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsCommandLineTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsCompany {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsCompany", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsCompanyTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsCompanyTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsDigitalSignature {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsDigitalSignature", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsDigitalSignatureInvalid {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsDigitalSignatureInvalid", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsDigitalSignatureNotAvailable {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsDigitalSignatureNotAvailable", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsDigitalSignatureTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsDigitalSignatureTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsDigitalSignatureValid {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsDigitalSignatureValid", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsFullPath {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsFullPath", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsFullPathTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsFullPathTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsLastModified {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsLastModified", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsLastModifiedTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsLastModifiedTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsParentProcess {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsParentProcess", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsParentProcessTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsParentProcessTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsRemoteDomainName {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsRemoteDomainName", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsRemoteDomainNameTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsRemoteDomainNameTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsRemoteEventTime {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsRemoteEventTime", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsRemoteEventTimeTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsRemoteEventTimeTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsRemoteRemotePort {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsRemoteRemotePort", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsRemoteRemotePortTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsRemoteRemotePortTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatus {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatus", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusAllowed {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusAllowed", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusBlocked {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusCurrentlyBlocked {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusCurrentlyBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusCurrentlyBlockedAddRule {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusCurrentlyBlockedAddRule", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusCurrentlyBlockedDescription {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusCurrentlyBlockedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsStatusTrustedCurrentlyBlockedDescription {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsStatusTrustedCurrentlyBlockedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsTitle {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsTitle", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsTrustLevel {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsTrustLevel", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsTrustLevelTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsTrustLevelTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsTrustLevelTrusted {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsTrustLevelTrusted", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsTrustLevelUnknown {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsTrustLevelUnknown", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsVersion {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsVersion", resourceCulture);
            }
        }
        
        internal static string FirewallAppRuleDetailsVersionTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRuleDetailsVersionTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesActionDetails {
            get {
                return ResourceManager.GetString("FirewallAppRulesActionDetails", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesActionRemove {
            get {
                return ResourceManager.GetString("FirewallAppRulesActionRemove", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesActionRemoveDialogCancel {
            get {
                return ResourceManager.GetString("FirewallAppRulesActionRemoveDialogCancel", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesActionRemoveDialogProceed {
            get {
                return ResourceManager.GetString("FirewallAppRulesActionRemoveDialogProceed", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesActionRemoveDialogSubtitle {
            get {
                return ResourceManager.GetString("FirewallAppRulesActionRemoveDialogSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesActionRemoveDialogTitle {
            get {
                return ResourceManager.GetString("FirewallAppRulesActionRemoveDialogTitle", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesCurrentlyBlocked {
            get {
                return ResourceManager.GetString("FirewallAppRulesCurrentlyBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesCurrentlyBlockedTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRulesCurrentlyBlockedTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesDescription {
            get {
                return ResourceManager.GetString("FirewallAppRulesDescription", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesHeaderName {
            get {
                return ResourceManager.GetString("FirewallAppRulesHeaderName", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesHeaderStatus {
            get {
                return ResourceManager.GetString("FirewallAppRulesHeaderStatus", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesHeaderTooltipStatus {
            get {
                return ResourceManager.GetString("FirewallAppRulesHeaderTooltipStatus", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesHeaderTooltipTrustLevel {
            get {
                return ResourceManager.GetString("FirewallAppRulesHeaderTooltipTrustLevel", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesHeaderTrustLevel {
            get {
                return ResourceManager.GetString("FirewallAppRulesHeaderTrustLevel", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesListOptionAllowed {
            get {
                return ResourceManager.GetString("FirewallAppRulesListOptionAllowed", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesListOptionBlocked {
            get {
                return ResourceManager.GetString("FirewallAppRulesListOptionBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesRemoveAllBtn {
            get {
                return ResourceManager.GetString("FirewallAppRulesRemoveAllBtn", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesStatusAddRule {
            get {
                return ResourceManager.GetString("FirewallAppRulesStatusAddRule", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesTitle {
            get {
                return ResourceManager.GetString("FirewallAppRulesTitle", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesTrustedCurrentlyBlockedTooltip {
            get {
                return ResourceManager.GetString("FirewallAppRulesTrustedCurrentlyBlockedTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesTrustLevelTrusted {
            get {
                return ResourceManager.GetString("FirewallAppRulesTrustLevelTrusted", resourceCulture);
            }
        }
        
        internal static string FirewallAppRulesTrustLevelUnknown {
            get {
                return ResourceManager.GetString("FirewallAppRulesTrustLevelUnknown", resourceCulture);
            }
        }
        
        internal static string FirewallBannerOffButton {
            get {
                return ResourceManager.GetString("FirewallBannerOffButton", resourceCulture);
            }
        }
        
        internal static string FirewallBannerOffSubtitle {
            get {
                return ResourceManager.GetString("FirewallBannerOffSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallBannerOffTitle {
            get {
                return ResourceManager.GetString("FirewallBannerOffTitle", resourceCulture);
            }
        }
        
        internal static string FirewallBannerOnButton {
            get {
                return ResourceManager.GetString("FirewallBannerOnButton", resourceCulture);
            }
        }
        
        internal static string FirewallBannerOnSubtitle {
            get {
                return ResourceManager.GetString("FirewallBannerOnSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallBannerOnTitle {
            get {
                return ResourceManager.GetString("FirewallBannerOnTitle", resourceCulture);
            }
        }
        
        internal static string FirewallCurrentNetwork {
            get {
                return ResourceManager.GetString("FirewallCurrentNetwork", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_CanMakeChangesText {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_CanMakeChangesText", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_CanMakeChangesTitle {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_CanMakeChangesTitle", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_HackersOrIntrudersText {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_HackersOrIntrudersText", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_HackersOrIntrudersTitle {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_HackersOrIntrudersTitle", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_OkButton {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_OkButton", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_Title {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_Title", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_WhatIsFirewallText {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_WhatIsFirewallText", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_WhatIsFirewallTitle {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_WhatIsFirewallTitle", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_WillBeNotifiedText {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_WillBeNotifiedText", resourceCulture);
            }
        }
        
        internal static string FirewallHowDoesItWork_WillBeNotifiedTitle {
            get {
                return ResourceManager.GetString("FirewallHowDoesItWork_WillBeNotifiedTitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsAddRule {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsAddRule", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsBreadcrumb {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsBreadcrumb", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsCurrentlyBlocked {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsCurrentlyBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsCurrentlyBlockedDescription {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsCurrentlyBlockedDescription", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsCurrentlyBlockedTooltip {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsCurrentlyBlockedTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsEvent {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsEvent", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsEventTooltip {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsEventTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsPortScanText {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsPortScanText", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsScannedPorts {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsScannedPorts", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsScannedPortsTooltip {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsScannedPortsTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsStatus {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsStatus", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsStatusTooltip {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsStatusTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallIpRuleDetailsTitle {
            get {
                return ResourceManager.GetString("FirewallIpRuleDetailsTitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogAdd {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogAdd", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogCancel {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogCancel", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogErrorInvalidIpAddress {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogErrorInvalidIpAddress", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddress {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddress", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressPlaceholder {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressPlaceholder", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressTooltipExamples {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressTooltipExamples", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressTooltipSpec1 {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressTooltipSpec1", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressTooltipSpec2 {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressTooltipSpec2", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressTooltipSpec3 {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressTooltipSpec3", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressTooltipSpec4 {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressTooltipSpec4", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogIpAddressTooltipSpec5 {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogIpAddressTooltipSpec5", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogPleaseSelect {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogPleaseSelect", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogStatus {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogStatus", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogSubtitle {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogSubtitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddDialogTitle {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddDialogTitle", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAddRule {
            get {
                return ResourceManager.GetString("FirewallIpRulesAddRule", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesAllowed {
            get {
                return ResourceManager.GetString("FirewallIpRulesAllowed", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesBlocked {
            get {
                return ResourceManager.GetString("FirewallIpRulesBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesCurrentlyBlocked {
            get {
                return ResourceManager.GetString("FirewallIpRulesCurrentlyBlocked", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesCurrentlyBlockedTooltip {
            get {
                return ResourceManager.GetString("FirewallIpRulesCurrentlyBlockedTooltip", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesDetailsMenuItem {
            get {
                return ResourceManager.GetString("FirewallIpRulesDetailsMenuItem", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesIpAddress {
            get {
                return ResourceManager.GetString("FirewallIpRulesIpAddress", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesLastModified {
            get {
                return ResourceManager.GetString("FirewallIpRulesLastModified", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesLastModifiedToday {
            get {
                return ResourceManager.GetString("FirewallIpRulesLastModifiedToday", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesRemoveAll {
            get {
                return ResourceManager.GetString("FirewallIpRulesRemoveAll", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesRemoveAllBtn {
            get {
                return ResourceManager.GetString("FirewallIpRulesRemoveAllBtn", resourceCulture);
            }
        }
        
        internal static string FirewallIpRulesRemoveDialogCancel {
            get {
                return ResourceManager.GetString("FirewallIpRulesRemoveDialogCancel", resourceCulture);
            }
        }
    }
}
