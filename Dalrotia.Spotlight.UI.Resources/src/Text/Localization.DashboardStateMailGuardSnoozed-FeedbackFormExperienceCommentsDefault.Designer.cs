namespace Dalrotia.Spotlight.UI.Resources.Text {
    internal partial class Localization {

        internal static string DashboardStateMailGuardSnoozed {
            get {
                return ResourceManager.GetString("DashboardStateMailGuardSnoozed", resourceCulture);
            }
        }
        
        internal static string DashboardStateMailguardStopped {
            get {
                return ResourceManager.GetString("DashboardStateMailguardStopped", resourceCulture);
            }
        }
        
        internal static string DashboardStateMailguardUnknown {
            get {
                return ResourceManager.GetString("DashboardStateMailguardUnknown", resourceCulture);
            }
        }
        
        internal static string DashboardStateMultipleServiceError {
            get {
                return ResourceManager.GetString("DashboardStateMultipleServiceError", resourceCulture);
            }
        }
        
        internal static string DashboardStateRestartRequiredButton {
            get {
                return ResourceManager.GetString("DashboardStateRestartRequiredButton", resourceCulture);
            }
        }
        
        internal static string DashboardStateRestartRequiredSubTitle {
            get {
                return ResourceManager.GetString("DashboardStateRestartRequiredSubTitle", resourceCulture);
            }
        }
        
        internal static string DashboardStateRestartRequiredTitle {
            get {
                return ResourceManager.GetString("DashboardStateRestartRequiredTitle", resourceCulture);
            }
        }
        
        internal static string DashboardStateUnexpectedError {
            get {
                return ResourceManager.GetString("DashboardStateUnexpectedError", resourceCulture);
            }
        }
        
        internal static string DashboardStateUpdateAvailable {
            get {
                return ResourceManager.GetString("DashboardStateUpdateAvailable", resourceCulture);
            }
        }
        
        internal static string DashboardStateUpdateConnectionErrorSubTitle {
            get {
                return ResourceManager.GetString("DashboardStateUpdateConnectionErrorSubTitle", resourceCulture);
            }
        }
        
        internal static string DashboardStateUpdateErrorButton {
            get {
                return ResourceManager.GetString("DashboardStateUpdateErrorButton", resourceCulture);
            }
        }
        
        internal static string DashboardStateUpdateErrorTitle {
            get {
                return ResourceManager.GetString("DashboardStateUpdateErrorTitle", resourceCulture);
            }
        }
        
        internal static string DashboardStateUpdateGenericErrorSubTitle {
            get {
                return ResourceManager.GetString("DashboardStateUpdateGenericErrorSubTitle", resourceCulture);
            }
        }
        
        internal static string DashboardStateWebguardDisabled {
            get {
                return ResourceManager.GetString("DashboardStateWebguardDisabled", resourceCulture);
            }
        }
        
        internal static string DashboardStateWebGuardSnoozed {
            get {
                return ResourceManager.GetString("DashboardStateWebGuardSnoozed", resourceCulture);
            }
        }
        
        internal static string DashboardStateWebguardStopped {
            get {
                return ResourceManager.GetString("DashboardStateWebguardStopped", resourceCulture);
            }
        }
        
        internal static string DashboardStateWebguardUnknown {
            get {
                return ResourceManager.GetString("DashboardStateWebguardUnknown", resourceCulture);
            }
        }
        
        internal static string DashboardStatusIssues {
            get {
                return ResourceManager.GetString("DashboardStatusIssues", resourceCulture);
            }
        }
        
        internal static string DashboardStatusProtected {
            get {
                return ResourceManager.GetString("DashboardStatusProtected", resourceCulture);
            }
        }
        
        internal static string DashboardStatusUnprotected {
            get {
                return ResourceManager.GetString("DashboardStatusUnprotected", resourceCulture);
            }
        }
        
        internal static string DashboardTurnOn {
            get {
                return ResourceManager.GetString("DashboardTurnOn", resourceCulture);
            }
        }
        
        internal static string DashboardTurnOnAvProtection {
            get {
                return ResourceManager.GetString("DashboardTurnOnAvProtection", resourceCulture);
            }
        }
        
        internal static string DashboardUpdating {
            get {
                return ResourceManager.GetString("DashboardUpdating", resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileAdvantage1 {
            get {
                return ResourceManager.GetString("DesktopToMobileAdvantage1", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileAdvantage2 {
            get {
                return ResourceManager.GetString("DesktopToMobileAdvantage2", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileDone {
            get {
                return ResourceManager.GetString("DesktopToMobileDone", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileDoneDescr {
            get {
                return ResourceManager.GetString("DesktopToMobileDoneDescr", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileEmail {
            get {
                return ResourceManager.GetString("DesktopToMobileEmail", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileEmailTitle {
            get {
                return ResourceManager.GetString("DesktopToMobileEmailTitle", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileOr {
            get {
                return ResourceManager.GetString("DesktopToMobileOr", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileQRCodeTitle {
            get {
                return ResourceManager.GetString("DesktopToMobileQRCodeTitle", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileSend {
            get {
                return ResourceManager.GetString("DesktopToMobileSend", resourceCulture);
            }
        }
        
        internal static string DesktopToMobileTitle {
            get {
                return ResourceManager.GetString("DesktopToMobileTitle", resourceCulture);
            }
        }
        
        internal static string DetectedFiles {
            get {
                return ResourceManager.GetString("DetectedFiles", resourceCulture);
            }
        }
        
        internal static string DisabledByEmbargoDescription {
            get {
                return ResourceManager.GetString("DisabledByEmbargoDescription", resourceCulture);
            }
        }
        
        internal static string DisabledByEmbargoRestrictions {
            get {
                return ResourceManager.GetString("DisabledByEmbargoRestrictions", resourceCulture);
            }
        }
        
        internal static string DisabledByEmbargoTitle {
            get {
                return ResourceManager.GetString("DisabledByEmbargoTitle", resourceCulture);
            }
        }
        
        internal static string DoNotShowAgain {
            get {
                return ResourceManager.GetString("DoNotShowAgain", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Adapter {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Adapter", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_APM {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_APM", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Audio {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Audio", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Battery {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Battery", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Biometric {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Biometric", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Bluetooth {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Bluetooth", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_CD {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_CD", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Computer {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Computer", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Decoder {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Decoder", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Disk {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Disk", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Display {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Display", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_FlopCont {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_FlopCont", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_FlopDri {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_FlopDri", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_HardDiskCont {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_HardDiskCont", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_HID {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_HID", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_HSKD {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_HSKD", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IEEE12DEV {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IEEE12DEV", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IEEE12FUNC {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IEEE12FUNC", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IEEE139461883 {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IEEE139461883", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IEEE1394AVC {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IEEE1394AVC", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IEEE1394HBC {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IEEE1394HBC", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IEEE1394SBP2 {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IEEE1394SBP2", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_ImgDev {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_ImgDev", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IPNetwork {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IPNetwork", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_IRDA {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_IRDA", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Keyboard {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Keyboard", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_MedChange {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_MedChange", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_MemTechDriver {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_MemTechDriver", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Modem {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Modem", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Monitor {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Monitor", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Mouse {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Mouse", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_MulDev {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_MulDev", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Multimedia {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Multimedia", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_MultSerAdat {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_MultSerAdat", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NavSat {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NavSat", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NetAdap {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NetAdap", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NetCli {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NetCli", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NetService {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NetService", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NetTransp {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NetTransp", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NoDri {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NoDri", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_NonPlug {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_NonPlug", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Other {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Other", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_PCIAcc {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_PCIAcc", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_PCMCIA {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_PCMCIA", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Ports {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Ports", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_PrinterQ {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_PrinterQ", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Printers {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Printers", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_PrintersBus {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_PrintersBus", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_PrinterUp {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_PrinterUp", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Processors {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Processors", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_SCSI {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_SCSI", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_SecDev {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_SecDev", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Sensors {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Sensors", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Slide {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Slide", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_SmartCard {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_SmartCard", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Sound {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Sound", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_StorageVol {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_StorageVol", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_StorageVolSnap {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_StorageVolSnap", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_SysDev {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_SysDev", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_TapeDri {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_TapeDri", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_Unknown {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_Unknown", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_USB {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_USB", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_USBBus {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_USBBus", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_WinUSBActSync {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_WinUSBActSync", resourceCulture);
            }
        }
        
        internal static string DriverUpdater_Dev_WPD {
            get {
                return ResourceManager.GetString("DriverUpdater_Dev_WPD", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterAllUptodate {
            get {
                return ResourceManager.GetString("DriverUpdaterAllUptodate", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterBack {
            get {
                return ResourceManager.GetString("DriverUpdaterBack", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterDoneString {
            get {
                return ResourceManager.GetString("DriverUpdaterDoneString", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterDriverName {
            get {
                return ResourceManager.GetString("DriverUpdaterDriverName", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterError {
            get {
                return ResourceManager.GetString("DriverUpdaterError", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterErrorMessage {
            get {
                return ResourceManager.GetString("DriverUpdaterErrorMessage", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterFailedSingle {
            get {
                return ResourceManager.GetString("DriverUpdaterFailedSingle", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterFinalizing {
            get {
                return ResourceManager.GetString("DriverUpdaterFinalizing", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterGoPrime {
            get {
                return ResourceManager.GetString("DriverUpdaterGoPrime", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterHideothers {
            get {
                return ResourceManager.GetString("DriverUpdaterHideothers", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterInsVers {
            get {
                return ResourceManager.GetString("DriverUpdaterInsVers", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterLastScan {
            get {
                return ResourceManager.GetString("DriverUpdaterLastScan", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterLater {
            get {
                return ResourceManager.GetString("DriverUpdaterLater", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterManuelTrigger {
            get {
                return ResourceManager.GetString("DriverUpdaterManuelTrigger", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterOK {
            get {
                return ResourceManager.GetString("DriverUpdaterOK", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterPartialUpdated {
            get {
                return ResourceManager.GetString("DriverUpdaterPartialUpdated", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterPartialUpdatedSingle {
            get {
                return ResourceManager.GetString("DriverUpdaterPartialUpdatedSingle", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterQuickActionButton {
            get {
                return ResourceManager.GetString("DriverUpdaterQuickActionButton", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterQuickActionDescription {
            get {
                return ResourceManager.GetString("DriverUpdaterQuickActionDescription", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterRebootButtonText {
            get {
                return ResourceManager.GetString("DriverUpdaterRebootButtonText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterRebootPanelText {
            get {
                return ResourceManager.GetString("DriverUpdaterRebootPanelText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterRebootRequired {
            get {
                return ResourceManager.GetString("DriverUpdaterRebootRequired", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterRebootTooltipText {
            get {
                return ResourceManager.GetString("DriverUpdaterRebootTooltipText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterResultInformation {
            get {
                return ResourceManager.GetString("DriverUpdaterResultInformation", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterResultInformationSingle {
            get {
                return ResourceManager.GetString("DriverUpdaterResultInformationSingle", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterResultInfoScan {
            get {
                return ResourceManager.GetString("DriverUpdaterResultInfoScan", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterRetry {
            get {
                return ResourceManager.GetString("DriverUpdaterRetry", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterScanButton {
            get {
                return ResourceManager.GetString("DriverUpdaterScanButton", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterScanningPerc {
            get {
                return ResourceManager.GetString("DriverUpdaterScanningPerc", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterScanningText {
            get {
                return ResourceManager.GetString("DriverUpdaterScanningText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterShowall {
            get {
                return ResourceManager.GetString("DriverUpdaterShowall", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterShowDetails {
            get {
                return ResourceManager.GetString("DriverUpdaterShowDetails", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterTwoDriversAtTheSameTime {
            get {
                return ResourceManager.GetString("DriverUpdaterTwoDriversAtTheSameTime", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterUpdateAll {
            get {
                return ResourceManager.GetString("DriverUpdaterUpdateAll", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterUpdateSelected {
            get {
                return ResourceManager.GetString("DriverUpdaterUpdateSelected", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterUpdateText {
            get {
                return ResourceManager.GetString("DriverUpdaterUpdateText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterUpdating {
            get {
                return ResourceManager.GetString("DriverUpdaterUpdating", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterUpdatingText {
            get {
                return ResourceManager.GetString("DriverUpdaterUpdatingText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterUptodateText {
            get {
                return ResourceManager.GetString("DriverUpdaterUptodateText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterWelcomeText {
            get {
                return ResourceManager.GetString("DriverUpdaterWelcomeText", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterWelcomeTitle {
            get {
                return ResourceManager.GetString("DriverUpdaterWelcomeTitle", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterXFailed {
            get {
                return ResourceManager.GetString("DriverUpdaterXFailed", resourceCulture);
            }
        }
        
        internal static string DriverUpdaterXUpdated {
            get {
                return ResourceManager.GetString("DriverUpdaterXUpdated", resourceCulture);
            }
        }
        
        internal static string DriverUpdateSeeAllText {
            get {
                return ResourceManager.GetString("DriverUpdateSeeAllText", resourceCulture);
            }
        }
        
        internal static string DuplicateFileFinderChooseFileTypePageTitle {
            get {
                return ResourceManager.GetString("DuplicateFileFinderChooseFileTypePageTitle", resourceCulture);
            }
        }
        
        internal static string DuplicateFileFinderChooseFoldersTitle {
            get {
                return ResourceManager.GetString("DuplicateFileFinderChooseFoldersTitle", resourceCulture);
            }
        }
        
        internal static string DuplicateFileFinderNoDuplicatesTitle {
            get {
                return ResourceManager.GetString("DuplicateFileFinderNoDuplicatesTitle", resourceCulture);
            }
        }
        
        internal static string DuplicateFileFinderScanButton {
            get {
                return ResourceManager.GetString("DuplicateFileFinderScanButton", resourceCulture);
            }
        }
        
        internal static string DuplicateFileFinderSearchingCanceling {
            get {
                return ResourceManager.GetString("DuplicateFileFinderSearchingCanceling", resourceCulture);
            }
        }
        
        internal static string DuplicateFileFinderSearchingProgress {
            get {
                return ResourceManager.GetString("DuplicateFileFinderSearchingProgress", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageAdvantage1 {
            get {
                return ResourceManager.GetString("EgmtWelcomePageAdvantage1", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageAdvantage2 {
            get {
                return ResourceManager.GetString("EgmtWelcomePageAdvantage2", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageAdvantage3 {
            get {
                return ResourceManager.GetString("EgmtWelcomePageAdvantage3", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageDescrA {
            get {
                return ResourceManager.GetString("EgmtWelcomePageDescrA", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageDescrB {
            get {
                return ResourceManager.GetString("EgmtWelcomePageDescrB", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageNoSlowDown {
            get {
                return ResourceManager.GetString("EgmtWelcomePageNoSlowDown", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageTitleA {
            get {
                return ResourceManager.GetString("EgmtWelcomePageTitleA", resourceCulture);
            }
        }
        
        internal static string EgmtWelcomePageTitleB {
            get {
                return ResourceManager.GetString("EgmtWelcomePageTitleB", resourceCulture);
            }
        }
        
        internal static string EppRepairFailureNotification_Close {
            get {
                return ResourceManager.GetString("EppRepairFailureNotification_Close", resourceCulture);
            }
        }
        
        internal static string EppRepairFailureNotification_ContactSupport {
            get {
                return ResourceManager.GetString("EppRepairFailureNotification_ContactSupport", resourceCulture);
            }
        }
        
        internal static string EppRepairFailureNotification_Description {
            get {
                return ResourceManager.GetString("EppRepairFailureNotification_Description", resourceCulture);
            }
        }
        
        internal static string EppRepairFailureNotification_SubTitle {
            get {
                return ResourceManager.GetString("EppRepairFailureNotification_SubTitle", resourceCulture);
            }
        }
        
        internal static string EppRepairFailureNotification_Title {
            get {
                return ResourceManager.GetString("EppRepairFailureNotification_Title", resourceCulture);
            }
        }
        
        internal static string EppRepairNotificationDescription {
            get {
                return ResourceManager.GetString("EppRepairNotificationDescription", resourceCulture);
            }
        }
        
        internal static string EppRepairNotificationTitle {
            get {
                return ResourceManager.GetString("EppRepairNotificationTitle", resourceCulture);
            }
        }
        
        internal static string EppRepairProgressNotification_Desc {
            get {
                return ResourceManager.GetString("EppRepairProgressNotification_Desc", resourceCulture);
            }
        }
        
        internal static string EppRepairProgressNotification_SubTitle {
            get {
                return ResourceManager.GetString("EppRepairProgressNotification_SubTitle", resourceCulture);
            }
        }
        
        internal static string EppRepairProgressNotification_Title {
            get {
                return ResourceManager.GetString("EppRepairProgressNotification_Title", resourceCulture);
            }
        }
        
        internal static string EppRepairRebootRequiredNotification_Description {
            get {
                return ResourceManager.GetString("EppRepairRebootRequiredNotification_Description", resourceCulture);
            }
        }
        
        internal static string EppRepairRebootRequiredNotification_Restart {
            get {
                return ResourceManager.GetString("EppRepairRebootRequiredNotification_Restart", resourceCulture);
            }
        }
        
        internal static string EppRepairRebootRequiredNotification_SubTitle {
            get {
                return ResourceManager.GetString("EppRepairRebootRequiredNotification_SubTitle", resourceCulture);
            }
        }
        
        internal static string EppRepairRebootRequiredNotification_Title {
            get {
                return ResourceManager.GetString("EppRepairRebootRequiredNotification_Title", resourceCulture);
            }
        }
        
        internal static string EppRepairSuccessNotification_Button {
            get {
                return ResourceManager.GetString("EppRepairSuccessNotification_Button", resourceCulture);
            }
        }
        
        internal static string EppRepairSuccessNotification_Desc {
            get {
                return ResourceManager.GetString("EppRepairSuccessNotification_Desc", resourceCulture);
            }
        }
        
        internal static string EppRepairSuccessNotification_Subtitle {
            get {
                return ResourceManager.GetString("EppRepairSuccessNotification_Subtitle", resourceCulture);
            }
        }
        
        internal static string EppRepairSuccessNotification_Title {
            get {
                return ResourceManager.GetString("EppRepairSuccessNotification_Title", resourceCulture);
            }
        }
        
        internal static string EppUninstallNotificationActionHint {
            get {
                return ResourceManager.GetString("EppUninstallNotificationActionHint", resourceCulture);
            }
        }
        
        internal static string EppUninstallNotificationDescription {
            get {
                return ResourceManager.GetString("EppUninstallNotificationDescription", resourceCulture);
            }
        }
        
        internal static string EppUninstallNotificationNoBtn {
            get {
                return ResourceManager.GetString("EppUninstallNotificationNoBtn", resourceCulture);
            }
        }
        
        internal static string EppUninstallNotificationTitle {
            get {
                return ResourceManager.GetString("EppUninstallNotificationTitle", resourceCulture);
            }
        }
        
        internal static string EppUninstallNotificationYesBtn {
            get {
                return ResourceManager.GetString("EppUninstallNotificationYesBtn", resourceCulture);
            }
        }
        
        internal static string ErrorMsg {
            get {
                return ResourceManager.GetString("ErrorMsg", resourceCulture);
            }
        }
        
        internal static string ExceptionMsgText {
            get {
                return ResourceManager.GetString("ExceptionMsgText", resourceCulture);
            }
        }
        
        internal static string FeedbackFormDoneSubtitle {
            get {
                return ResourceManager.GetString("FeedbackFormDoneSubtitle", resourceCulture);
            }
        }
        
        internal static string FeedbackFormDoneTitle {
            get {
                return ResourceManager.GetString("FeedbackFormDoneTitle", resourceCulture);
            }
        }
        
        internal static string FeedbackFormExperienceCommentsDefault {
            get {
                return ResourceManager.GetString("FeedbackFormExperienceCommentsDefault", resourceCulture);
            }
        }
    }
}
