namespace Dalrotia.Spotlight.UI.Resources.Text {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Localization {

        internal static string LansazoSmartScanResultsStartupMore {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsStartupMore", resourceCulture);
            }
        }


        internal static string LansazoSmartScanResultsStartupOk {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsStartupOk", resourceCulture);
            }
        }

        internal static string LansazoSmartScanResultsStartupOkDescr {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultsStartupOkDescr", resourceCulture);
            }
        }

        internal static string LansazoSmartScanResultSubCatItemsSelected {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultSubCatItemsSelected", resourceCulture);
            }
        }

        internal static string LansazoSmartScanResultSubCatSizeSelected {
            get {
                return ResourceManager.GetString("LansazoSmartScanResultSubCatSizeSelected", resourceCulture);
            }
        }

        internal static string LansazoSmartScanScanning {
            get {
                return ResourceManager.GetString("LansazoSmartScanScanning", resourceCulture);
            }
        }

        internal static string LansazoSmartScanSkipForNow {
            get {
                return ResourceManager.GetString("LansazoSmartScanSkipForNow", resourceCulture);
            }
        }

        internal static string LansazoSmartScanSkipped {
            get {
                return ResourceManager.GetString("LansazoSmartScanSkipped", resourceCulture);
            }
        }

        internal static string LansazoSmartScanUnavailable {
            get {
                return ResourceManager.GetString("LansazoSmartScanUnavailable", resourceCulture);
            }
        }

        internal static string LansazoSmartScanWifiSubText {
            get {
                return ResourceManager.GetString("LansazoSmartScanWifiSubText", resourceCulture);
            }
        }

        internal static string LansazoSmartScanWifiText {
            get {
                return ResourceManager.GetString("LansazoSmartScanWifiText", resourceCulture);
            }
        }

        internal static string AvManageScans_Queued {
            get {
                return ResourceManager.GetString("AvManageScans_Queued", resourceCulture);
            }
        }
        
        internal static string AvManageScans_Scanning {
            get {
                return ResourceManager.GetString("AvManageScans_Scanning", resourceCulture);
            }
        }
        
        internal static string AvManageScans_Show {
            get {
                return ResourceManager.GetString("AvManageScans_Show", resourceCulture);
            }
        }

        internal static string AvModuleTurnOff {
            get {
                return ResourceManager.GetString("AvModuleTurnOff", resourceCulture);
            }
        }

        internal static string AvModuleTurnOff10Min {
            get {
                return ResourceManager.GetString("AvModuleTurnOff10Min", resourceCulture);
            }
        }

        internal static string AvModuleTurnOff1H {
            get {
                return ResourceManager.GetString("AvModuleTurnOff1H", resourceCulture);
            }
        }

        internal static string AvModuleTurnOff24H {
            get {
                return ResourceManager.GetString("AvModuleTurnOff24H", resourceCulture);
            }
        }

        internal static string AvModuleTurnOff8H {
            get {
                return ResourceManager.GetString("AvModuleTurnOff8H", resourceCulture);
            }
        }

        internal static string AvModuleTurnOffNextLogin {
            get {
                return ResourceManager.GetString("AvModuleTurnOffNextLogin", resourceCulture);
            }
        }

        internal static string AVPasswordInvalid {
            get {
                return ResourceManager.GetString("AVPasswordInvalid", resourceCulture);
            }
        }

        internal static string AvProfileActiveProcess {
            get {
                return ResourceManager.GetString("AvProfileActiveProcess", resourceCulture);
            }
        }

        internal static string AvProfileCustom {
            get {
                return ResourceManager.GetString("AvProfileCustom", resourceCulture);
            }
        }

        internal static string AvProfileFull {
            get {
                return ResourceManager.GetString("AvProfileFull", resourceCulture);
            }
        }

        internal static string AvProfileLocalDrives {
            get {
                return ResourceManager.GetString("AvProfileLocalDrives", resourceCulture);
            }
        }

        internal static string AvProfileLocalHardDiscs {
            get {
                return ResourceManager.GetString("AvProfileLocalHardDiscs", resourceCulture);
            }
        }

        internal static string AvProfileMyDocuments {
            get {
                return ResourceManager.GetString("AvProfileMyDocuments", resourceCulture);
            }
        }

        internal static string AvProfileQuick {
            get {
                return ResourceManager.GetString("AvProfileQuick", resourceCulture);
            }
        }

        internal static string AvProfileRemovableDisc {
            get {
                return ResourceManager.GetString("AvProfileRemovableDisc", resourceCulture);
            }
        }

        internal static string AvProfileRootkit {
            get {
                return ResourceManager.GetString("AvProfileRootkit", resourceCulture);
            }
        }

        internal static string AvProfileSystem {
            get {
                return ResourceManager.GetString("AvProfileSystem", resourceCulture);
            }
        }

        internal static string AvQuarantineAction {
            get {
                return ResourceManager.GetString("AvQuarantineAction", resourceCulture);
            }
        }

        internal static string AvQuarantineCleanFile {
            get {
                return ResourceManager.GetString("AvQuarantineCleanFile", resourceCulture);
            }
        }

        internal static string AvQuarantineDate {
            get {
                return ResourceManager.GetString("AvQuarantineDate", resourceCulture);
            }
        }

        internal static string AvQuarantineDateJustNow {
            get {
                return ResourceManager.GetString("AvQuarantineDateJustNow", resourceCulture);
            }
        }

        internal static string AvQuarantineDelete {
            get {
                return ResourceManager.GetString("AvQuarantineDelete", resourceCulture);
            }
        }

        internal static string AvQuarantineDeleteConfirmation {
            get {
                return ResourceManager.GetString("AvQuarantineDeleteConfirmation", resourceCulture);
            }
        }

        internal static string AvQuarantineDeleteConfirmation1 {
            get {
                return ResourceManager.GetString("AvQuarantineDeleteConfirmation1", resourceCulture);
            }
        }

        internal static string AvQuarantineDeleting {
            get {
                return ResourceManager.GetString("AvQuarantineDeleting", resourceCulture);
            }
        }

        internal static string AvQuarantineDetails {
            get {
                return ResourceManager.GetString("AvQuarantineDetails", resourceCulture);
            }
        }

        internal static string AvQuarantineDetectedAs {
            get {
                return ResourceManager.GetString("AvQuarantineDetectedAs", resourceCulture);
            }
        }

        internal static string AvQuarantineExclusionList {
            get {
                return ResourceManager.GetString("AvQuarantineExclusionList", resourceCulture);
            }
        }

        internal static string AvQuarantineExclusionList1 {
            get {
                return ResourceManager.GetString("AvQuarantineExclusionList1", resourceCulture);
            }
        }

        internal static string AvQuarantineFilePath {
            get {
                return ResourceManager.GetString("AvQuarantineFilePath", resourceCulture);
            }
        }

        internal static string AvQuarantineItemCountStatus {
            get {
                return ResourceManager.GetString("AvQuarantineItemCountStatus", resourceCulture);
            }
        }

        internal static string AvQuarantineItemCountStatus1 {
            get {
                return ResourceManager.GetString("AvQuarantineItemCountStatus1", resourceCulture);
            }
        }

        internal static string AvQuarantineItemName {
            get {
                return ResourceManager.GetString("AvQuarantineItemName", resourceCulture);
            }
        }

        internal static string AvQuarantineListTitle {
            get {
                return ResourceManager.GetString("AvQuarantineListTitle", resourceCulture);
            }
        }

        internal static string AvQuarantineNoItems {
            get {
                return ResourceManager.GetString("AvQuarantineNoItems", resourceCulture);
            }
        }

        internal static string AvQuarantineReport {
            get {
                return ResourceManager.GetString("AvQuarantineReport", resourceCulture);
            }
        }

        internal static string AvQuarantineReportDetails {
            get {
                return ResourceManager.GetString("AvQuarantineReportDetails", resourceCulture);
            }
        }

        internal static string AvQuarantineRestore {
            get {
                return ResourceManager.GetString("AvQuarantineRestore", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoredDetail1 {
            get {
                return ResourceManager.GetString("AvQuarantineRestoredDetail1", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoredDetailMore {
            get {
                return ResourceManager.GetString("AvQuarantineRestoredDetailMore", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoredItems1 {
            get {
                return ResourceManager.GetString("AvQuarantineRestoredItems1", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoredItemsMore {
            get {
                return ResourceManager.GetString("AvQuarantineRestoredItemsMore", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoreFailed1 {
            get {
                return ResourceManager.GetString("AvQuarantineRestoreFailed1", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoreFailedMore {
            get {
                return ResourceManager.GetString("AvQuarantineRestoreFailedMore", resourceCulture);
            }
        }

        internal static string AvQuarantineRestorePath {
            get {
                return ResourceManager.GetString("AvQuarantineRestorePath", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoreWarning {
            get {
                return ResourceManager.GetString("AvQuarantineRestoreWarning", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoreWarning1 {
            get {
                return ResourceManager.GetString("AvQuarantineRestoreWarning1", resourceCulture);
            }
        }

        internal static string AvQuarantineRestoring {
            get {
                return ResourceManager.GetString("AvQuarantineRestoring", resourceCulture);
            }
        }

        internal static string AvQuarantineStoredItemsSubMessage {
            get {
                return ResourceManager.GetString("AvQuarantineStoredItemsSubMessage", resourceCulture);
            }
        }

        internal static string AvQuarantineStoredItemsSubMessage1 {
            get {
                return ResourceManager.GetString("AvQuarantineStoredItemsSubMessage1", resourceCulture);
            }
        }

        internal static string AvQuarantineSuspiciousFile {
            get {
                return ResourceManager.GetString("AvQuarantineSuspiciousFile", resourceCulture);
            }
        }

        internal static string AvQuarantineThreatName {
            get {
                return ResourceManager.GetString("AvQuarantineThreatName", resourceCulture);
            }
        }

        internal static string AvQuarantineViewItem {
            get {
                return ResourceManager.GetString("AvQuarantineViewItem", resourceCulture);
            }
        }

        internal static string AVScan {
            get {
                return ResourceManager.GetString("AVScan", resourceCulture);
            }
        }

        internal static string AvScanDescFull {
            get {
                return ResourceManager.GetString("AvScanDescFull", resourceCulture);
            }
        }

        internal static string AvScanDescManual {
            get {
                return ResourceManager.GetString("AvScanDescManual", resourceCulture);
            }
        }

        internal static string AvScanDescQuick {
            get {
                return ResourceManager.GetString("AvScanDescQuick", resourceCulture);
            }
        }

        internal static string AvScanDescRootkit {
            get {
                return ResourceManager.GetString("AvScanDescRootkit", resourceCulture);
            }
        }

        internal static string AvScanDetailsBreadCrumbReviewDetails {
            get {
                return ResourceManager.GetString("AvScanDetailsBreadCrumbReviewDetails", resourceCulture);
            }
        }

        internal static string AvScanDetailsFilePath {
            get {
                return ResourceManager.GetString("AvScanDetailsFilePath", resourceCulture);
            }
        }

        internal static string AvScanDetailsItemName {
            get {
                return ResourceManager.GetString("AvScanDetailsItemName", resourceCulture);
            }
        }

        internal static string AvScanDetailsStatus {
            get {
                return ResourceManager.GetString("AvScanDetailsStatus", resourceCulture);
            }
        }

        internal static string AvScanDetailsStatusFixed {
            get {
                return ResourceManager.GetString("AvScanDetailsStatusFixed", resourceCulture);
            }
        }

        internal static string AvScanDetailsStatusNotFixed {
            get {
                return ResourceManager.GetString("AvScanDetailsStatusNotFixed", resourceCulture);
            }
        }

        internal static string AvScanDetailsThreatName {
            get {
                return ResourceManager.GetString("AvScanDetailsThreatName", resourceCulture);
            }
        }

        internal static string AvScanDetailsTitle {
            get {
                return ResourceManager.GetString("AvScanDetailsTitle", resourceCulture);
            }
        }

        internal static string AvScanIntroActiveScan {
            get {
                return ResourceManager.GetString("AvScanIntroActiveScan", resourceCulture);
            }
        }

        internal static string AvScanIntroMultipleActiveScans {
            get {
                return ResourceManager.GetString("AvScanIntroMultipleActiveScans", resourceCulture);
            }
        }

        internal static string AvScanIntroQueued {
            get {
                return ResourceManager.GetString("AvScanIntroQueued", resourceCulture);
            }
        }

        internal static string AvScanIntroQueueSubtext {
            get {
                return ResourceManager.GetString("AvScanIntroQueueSubtext", resourceCulture);
            }
        }

        internal static string AvScanIntroScanning {
            get {
                return ResourceManager.GetString("AvScanIntroScanning", resourceCulture);
            }
        }

        internal static string AvScanIntroShow {
            get {
                return ResourceManager.GetString("AvScanIntroShow", resourceCulture);
            }
        }

        internal static string AvScannerCustomResults {
            get {
                return ResourceManager.GetString("AvScannerCustomResults", resourceCulture);
            }
        }

        internal static string AVScannerDeviceSecure {
            get {
                return ResourceManager.GetString("AVScannerDeviceSecure", resourceCulture);
            }
        }

        internal static string AVScannerDoneTitle {
            get {
                return ResourceManager.GetString("AVScannerDoneTitle", resourceCulture);
            }
        }

        internal static string AVScannerDragAndDropHere {
            get {
                return ResourceManager.GetString("AVScannerDragAndDropHere", resourceCulture);
            }
        }

        internal static string AVScannerFullScanAgo {
            get {
                return ResourceManager.GetString("AVScannerFullScanAgo", resourceCulture);
            }
        }

        internal static string AVScannerIntroDescription {
            get {
                return ResourceManager.GetString("AVScannerIntroDescription", resourceCulture);
            }
        }

        internal static string AVScannerIntroTitle {
            get {
                return ResourceManager.GetString("AVScannerIntroTitle", resourceCulture);
            }
        }

        internal static string AVScannerItemsScanned {
            get {
                return ResourceManager.GetString("AVScannerItemsScanned", resourceCulture);
            }
        }

        internal static string AVScannerItemsScanned2 {
            get {
                return ResourceManager.GetString("AVScannerItemsScanned2", resourceCulture);
            }
        }

        internal static string AVScannerManualSelection {
            get {
                return ResourceManager.GetString("AVScannerManualSelection", resourceCulture);
            }
        }

        internal static string AVScannerNoFullScan {
            get {
                return ResourceManager.GetString("AVScannerNoFullScan", resourceCulture);
            }
        }

        internal static string AVScannerProgress {
            get {
                return ResourceManager.GetString("AVScannerProgress", resourceCulture);
            }
        }

        internal static string AVScannerProgressTitle {
            get {
                return ResourceManager.GetString("AVScannerProgressTitle", resourceCulture);
            }
        }

        internal static string AVScannerQuarantineInfo {
            get {
                return ResourceManager.GetString("AVScannerQuarantineInfo", resourceCulture);
            }
        }

        internal static string AVScannerSelectionAddFiles {
            get {
                return ResourceManager.GetString("AVScannerSelectionAddFiles", resourceCulture);
            }
        }

        internal static string AVScannerSelectionAddFolders {
            get {
                return ResourceManager.GetString("AVScannerSelectionAddFolders", resourceCulture);
            }
        }

        internal static string AVScannerSelectionNoFiles {
            get {
                return ResourceManager.GetString("AVScannerSelectionNoFiles", resourceCulture);
            }
        }

        internal static string AVScannerSelectionScan {
            get {
                return ResourceManager.GetString("AVScannerSelectionScan", resourceCulture);
            }
        }

        internal static string AVScannerSelectionTitle {
            get {
                return ResourceManager.GetString("AVScannerSelectionTitle", resourceCulture);
            }
        }

        internal static string AVScannerThreatsDetected {
            get {
                return ResourceManager.GetString("AVScannerThreatsDetected", resourceCulture);
            }
        }

        internal static string AVScannerThreatsFound {
            get {
                return ResourceManager.GetString("AVScannerThreatsFound", resourceCulture);
            }
        }

        internal static string AVScannerThreatsNotRepaired {
            get {
                return ResourceManager.GetString("AVScannerThreatsNotRepaired", resourceCulture);
            }
        }

        internal static string AVScannerThreatsQuarantined {
            get {
                return ResourceManager.GetString("AVScannerThreatsQuarantined", resourceCulture);
            }
        }

        internal static string AVScannerThreatsRepaired {
            get {
                return ResourceManager.GetString("AVScannerThreatsRepaired", resourceCulture);
            }
        }

        internal static string AVScannerTimeToRunScan {
            get {
                return ResourceManager.GetString("AVScannerTimeToRunScan", resourceCulture);
            }
        }

        internal static string AVScannerTitle {
            get {
                return ResourceManager.GetString("AVScannerTitle", resourceCulture);
            }
        }

        internal static string AvScanRebootBtnLabel {
            get {
                return ResourceManager.GetString("AvScanRebootBtnLabel", resourceCulture);
            }
        }

        internal static string AvScanRestartSubtitle {
            get {
                return ResourceManager.GetString("AvScanRestartSubtitle", resourceCulture);
            }
        }

        internal static string AvScanRestartTitle {
            get {
                return ResourceManager.GetString("AvScanRestartTitle", resourceCulture);
            }
        }

        internal static string AvScanSeeDetails {
            get {
                return ResourceManager.GetString("AvScanSeeDetails", resourceCulture);
            }
        }

        internal static string AvScansIntroMoreScansInScanOverview {
            get {
                return ResourceManager.GetString("AvScansIntroMoreScansInScanOverview", resourceCulture);
            }
        }

        internal static string AvScansIntroOneScanInScanOverview {
            get {
                return ResourceManager.GetString("AvScansIntroOneScanInScanOverview", resourceCulture);
            }
        }

        internal static string AvScansIntroRestartBtn {
            get {
                return ResourceManager.GetString("AvScansIntroRestartBtn", resourceCulture);
            }
        }
        
        internal static string AvScansIntroRestartRequiredScanResultsLink {
            get {
                return ResourceManager.GetString("AvScansIntroRestartRequiredScanResultsLink", resourceCulture);
            }
        }
        
        internal static string AvScansIntroRestartToApplyFixes {
            get {
                return ResourceManager.GetString("AvScansIntroRestartToApplyFixes", resourceCulture);
            }
        }
        
        internal static string AvScansIntroRestartYourDevice {
            get {
                return ResourceManager.GetString("AvScansIntroRestartYourDevice", resourceCulture);
            }
        }
        
        internal static string AvScansIntroScansRequiredAttention {
            get {
                return ResourceManager.GetString("AvScansIntroScansRequiredAttention", resourceCulture);
            }
        }
        
        internal static string AvScanTitleFull {
            get {
                return ResourceManager.GetString("AvScanTitleFull", resourceCulture);
            }
        }
        
        internal static string AvScanTitleManage {
            get {
                return ResourceManager.GetString("AvScanTitleManage", resourceCulture);
            }
        }
        
        internal static string AvScanTitleManual {
            get {
                return ResourceManager.GetString("AvScanTitleManual", resourceCulture);
            }
        }
        
        internal static string AvScanTitleQuick {
            get {
                return ResourceManager.GetString("AvScanTitleQuick", resourceCulture);
            }
        }
        
        internal static string AvScanTitleRootkit {
            get {
                return ResourceManager.GetString("AvScanTitleRootkit", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddCreate {
            get {
                return ResourceManager.GetString("AvSchedulerAddCreate", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddDescription {
            get {
                return ResourceManager.GetString("AvSchedulerAddDescription", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionDeleteOption {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionDeleteOption", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionDeleteWarning {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionDeleteWarning", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionIgnoreOption {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionIgnoreOption", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionIgnoreWarning {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionIgnoreWarning", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionQuarantineOption {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionQuarantineOption", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionRecommended {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionRecommended", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditActionOnDetectionTooltip {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditActionOnDetectionTooltip", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditAdvancedOptionsButton {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditAdvancedOptionsButton", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditBrowse {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditBrowse", resourceCulture);
            }
        }
        
        internal static string AVSchedulerAddEditChooseFrequency {
            get {
                return ResourceManager.GetString("AVSchedulerAddEditChooseFrequency", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditCreate {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditCreate", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditDaysLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditDaysLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditModeLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditModeLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditModeOptionalLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditModeOptionalLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditMonthLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditMonthLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditRunMissedInfo {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditRunMissedInfo", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditSave {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditSave", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditScan {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditScan", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditScanFoldersLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditScanFoldersLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditScanName {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditScanName", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditScanNameLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditScanNameLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddEditScanTimeLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddEditScanTimeLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddRunPendingScans {
            get {
                return ResourceManager.GetString("AvSchedulerAddRunPendingScans", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddSave {
            get {
                return ResourceManager.GetString("AvSchedulerAddSave", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddScanDescription {
            get {
                return ResourceManager.GetString("AvSchedulerAddScanDescription", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddScanDescriptionLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddScanDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddScanName {
            get {
                return ResourceManager.GetString("AvSchedulerAddScanName", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddScanNameLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddScanNameLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddScanTimeLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddScanTimeLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddScanTypeLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddScanTypeLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddSchedulerLabel {
            get {
                return ResourceManager.GetString("AvSchedulerAddSchedulerLabel", resourceCulture);
            }
        }
        
        internal static string AvSchedulerAddTitle {
            get {
                return ResourceManager.GetString("AvSchedulerAddTitle", resourceCulture);
            }
        }
        
        internal static string AvSchedulerDaily {
            get {
                return ResourceManager.GetString("AvSchedulerDaily", resourceCulture);
            }
        }
        
        internal static string AvSchedulerDeleteConfirmation {
            get {
                return ResourceManager.GetString("AvSchedulerDeleteConfirmation", resourceCulture);
            }
        }

        internal static string AvSchedulerDescription {
            get {
                return ResourceManager.GetString("AvSchedulerDescription", resourceCulture);
            }
        }
        
        internal static string AvSchedulerIntroDescription {
            get {
                return ResourceManager.GetString("AvSchedulerIntroDescription", resourceCulture);
            }
        }
        
        internal static string AvSchedulerIntroTitle {
            get {
                return ResourceManager.GetString("AvSchedulerIntroTitle", resourceCulture);
            }
        }
        
        internal static string AvSchedulerLastScan {
            get {
                return ResourceManager.GetString("AvSchedulerLastScan", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListAddScan {
            get {
                return ResourceManager.GetString("AvSchedulerListAddScan", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListDaily {
            get {
                return ResourceManager.GetString("AvSchedulerListDaily", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListDelete {
            get {
                return ResourceManager.GetString("AvSchedulerListDelete", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListEdit {
            get {
                return ResourceManager.GetString("AvSchedulerListEdit", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListHeaderCustom {
            get {
                return ResourceManager.GetString("AvSchedulerListHeaderCustom", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListHeaderPredefined {
            get {
                return ResourceManager.GetString("AvSchedulerListHeaderPredefined", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListIntervalDays {
            get {
                return ResourceManager.GetString("AvSchedulerListIntervalDays", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListIntervalHours {
            get {
                return ResourceManager.GetString("AvSchedulerListIntervalHours", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListLastScan {
            get {
                return ResourceManager.GetString("AvSchedulerListLastScan", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListLastScanNever {
            get {
                return ResourceManager.GetString("AvSchedulerListLastScanNever", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListMonthly {
            get {
                return ResourceManager.GetString("AvSchedulerListMonthly", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListPickFolders {
            get {
                return ResourceManager.GetString("AvSchedulerListPickFolders", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListRun {
            get {
                return ResourceManager.GetString("AvSchedulerListRun", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListTitle {
            get {
                return ResourceManager.GetString("AvSchedulerListTitle", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListValidationErrorNoSelection {
            get {
                return ResourceManager.GetString("AvSchedulerListValidationErrorNoSelection", resourceCulture);
            }
        }
        
        internal static string AvSchedulerListWeekly {
            get {
                return ResourceManager.GetString("AvSchedulerListWeekly", resourceCulture);
            }
        }
        
        internal static string AvSchedulerManageScansBreadCrumb {
            get {
                return ResourceManager.GetString("AvSchedulerManageScansBreadCrumb", resourceCulture);
            }
        }
        
        internal static string AvSchedulerMonthDay {
            get {
                return ResourceManager.GetString("AvSchedulerMonthDay", resourceCulture);
            }
        }
        
        internal static string AvSchedulerNotScheduled {
            get {
                return ResourceManager.GetString("AvSchedulerNotScheduled", resourceCulture);
            }
        }
        
        internal static string AvSchedulerNotYetRun {
            get {
                return ResourceManager.GetString("AvSchedulerNotYetRun", resourceCulture);
            }
        }
        
        internal static string AvSchedulerOpen {
            get {
                return ResourceManager.GetString("AvSchedulerOpen", resourceCulture);
            }
        }
        
        internal static string AvSchedulerReadOnlyJobNote {
            get {
                return ResourceManager.GetString("AvSchedulerReadOnlyJobNote", resourceCulture);
            }
        }
        
        internal static string AvSchedulerRecommended {
            get {
                return ResourceManager.GetString("AvSchedulerRecommended", resourceCulture);
            }
        }
        
        internal static string AvSchedulerSelectedFolders {
            get {
                return ResourceManager.GetString("AvSchedulerSelectedFolders", resourceCulture);
            }
        }
        
        internal static string AvSchedulerSelectFolders {
            get {
                return ResourceManager.GetString("AvSchedulerSelectFolders", resourceCulture);
            }
        }
        
        internal static string AvSchedulerTitle {
            get {
                return ResourceManager.GetString("AvSchedulerTitle", resourceCulture);
            }
        }
        
        internal static string AvSchedulerTxtValidationErrorEmpty {
            get {
                return ResourceManager.GetString("AvSchedulerTxtValidationErrorEmpty", resourceCulture);
            }
        }
        
        internal static string AvSchedulerTxtValidationErrorTooLong {
            get {
                return ResourceManager.GetString("AvSchedulerTxtValidationErrorTooLong", resourceCulture);
            }
        }
        
        internal static string AvSchedulerWeekly {
            get {
                return ResourceManager.GetString("AvSchedulerWeekly", resourceCulture);
            }
        }
    }
}
