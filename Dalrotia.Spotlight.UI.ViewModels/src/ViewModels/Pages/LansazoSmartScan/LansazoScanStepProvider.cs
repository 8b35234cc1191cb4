/*
 * Supplies the fixed, ordered scan steps and tracks which one is current. Steps is a static list
 * shared by every instance, so step states changed by any caller are seen by all, while the
 * position is per instance. NextStep moves the position forward and Reset sets every step back to
 * Idle and the position to zero.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// Exported only as ILansazoScanStepProvider.
    /// </summary>
    [ExportEx(typeof(ILansazoScanStepProvider))]
    public class LansazoScanStepProvider : ILansazoScanStepProvider
    {
        /// <summary>
        /// Starts at 0, is raised only by NextStep and is set back to zero only by Reset; no upper
        /// bound is checked.
        /// </summary>
        private int _currentStepIndex;

        /// <summary>
        /// This is the order NextStep walks. Each step type needs an entry in
        /// LansazoScanStepMapping for its issue lookups.
        /// </summary>
        private static readonly List<ScanStep> Steps = new List<ScanStep>
        {
            new ScanStep(
                LansazoScanStepType.VerifyFiles,
                texts.LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_Header,
                texts.LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_WarningText,
                texts.LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_WarningDescription),

            new ScanStep(
                LansazoScanStepType.SafetyNetwork,
                texts.LansazoScan_ScanStep_SafeNetwork_Header,
                texts.LansazoScan_ScanStep_SafeNetwork_WarningText,
                texts.LansazoScan_ScanStep_SafeNetwork_WarningDescription),

            new ScanStep(
                LansazoScanStepType.WindowsUpdates,
                texts.LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_Header,
                texts.LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_WarningText,
                texts.LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_WarningDescription),

            new ScanStep(
                LansazoScanStepType.AutomationRules,
                texts.LansazoScan_ScanStep_AutomationRules_Header,
                texts.LansazoScan_ScanStep_AutomationRules_WarningText,
                texts.LansazoScan_ScanStep_AutomationRules_WarningDescription),

            new ScanStep(
                LansazoScanStepType.DiskSpace,
                texts.LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_Header,
                texts.LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_WarningText,
                texts.LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_WarningDescription),

            new ScanStep(
                LansazoScanStepType.InstalledProgram,
                texts.LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_Header,
                texts.LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_WarningText,
                texts.LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_WarningDescription),

            new ScanStep(
                LansazoScanStepType.AddOns,
                texts.LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_Header,
                texts.LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_WarningText,
                texts.LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_WarningDescription),

            new ScanStep(
                LansazoScanStepType.DigitalFootprint,
                texts.LansazoScan_ScanStep_FootPrintTracks_Header,
                texts.LansazoScan_ScanStep_FootPrintTracks_WarningText,
                texts.LansazoScan_ScanStep_FootPrintTracks_WarningDescription),

            new ScanStep(
                LansazoScanStepType.Startup,
                texts.LansazoScan_ScanStep_StartupAndBootPerformance_Header,
                texts.LansazoScan_ScanStep_StartupAndBootPerformance_WarningText,
                texts.LansazoScan_ScanStep_StartupAndBootPerformance_WarningDescription),

            new ScanStep(
                LansazoScanStepType.LockdownAdvancedSecurityCheck,
                texts.LansazoScan_ScanStep_LockdownAdvancedSecurity_Header,
                texts.LansazoScan_ScanStep_LockdownAdvancedSecurity_WarningText,
                texts.LansazoScan_ScanStep_LockdownAdvancedSecurity_WarningDescription),

            new ScanStep(
                LansazoScanStepType.SecureBrowserCheck,
                texts.LansazoScan_ScanStep_SecureBrowserCheck_Header,
                texts.LansazoScan_ScanStep_SecureBrowserCheck_WarningText,
                texts.LansazoScan_ScanStep_SecureBrowserCheck_WarningDescription),

            new ScanStep(
                LansazoScanStepType.VerifyPublisher,
                texts.LansazoScan_ScanStep_VerifyPublisherCertificate_Header,
                texts.LansazoScan_ScanStep_VerifyPublisherCertificate_WarningText,
                texts.LansazoScan_ScanStep_VerifyPublisherCertificate_WarningDescription),

            new ScanStep(
                LansazoScanStepType.VpnCheck,
                texts.LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_Header,
                texts.LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_WarningText,
                texts.LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_WarningDescription)
        };

        /// <summary>
        /// Returns the shared static list itself, so changes made to it by a caller affect every
        /// instance and every later call.
        /// </summary>
        public List<ScanStep> GetAvailableSteps()
        {
            return Steps;
        }

        /// <summary>
        /// Indexes the list directly: after NextStep has moved past the thirteenth step, this
        /// throws ArgumentOutOfRangeException until Reset is called.
        /// </summary>
        public ScanStep GetCurrentStep()
        {
            return Steps[_currentStepIndex];
        }

        /// <summary>
        /// Only increments the position, with no check against the number of steps.
        /// </summary>
        public void NextStep()
        {
            _currentStepIndex++;
        }

        /// <summary>
        /// The states are reset on the shared ScanStep objects, so this also affects steps already
        /// handed out through GetAvailableSteps or by other instances.
        /// </summary>
        public void Reset()
        {
            Steps.ForEach(s => s.State = ScanStepState.Idle);
            _currentStepIndex = 0;
        }
    }
}
