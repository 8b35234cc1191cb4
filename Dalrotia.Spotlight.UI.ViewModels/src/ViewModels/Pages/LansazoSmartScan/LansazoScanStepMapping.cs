/*
 * Holds a fixed table from each scan step type to the issue types that step covers. AreAllInGroup
 * checks whether a set of found issue types includes every type of one step. GetAllIssueTypes
 * hands out a step's list. Each lookup indexes the dictionary directly, so a step type with no
 * entry throws KeyNotFoundException rather than returning an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    public static class LansazoScanStepMapping
    {
        /// <summary>
        /// Built once for the process and read-only after that. It has fourteen entries: None, with
        /// an empty array, and one for each of the thirteen step types walked by
        /// LansazoScanStepProvider. The arrays are shared with callers through GetAllIssueTypes, so
        /// writing into a returned array changes the table for every later lookup.
        /// </summary>
        private static readonly Dictionary<LansazoScanStepType, IssueType[]> Mapping = new Dictionary<LansazoScanStepType, IssueType[]>()
        {
            {LansazoScanStepType.None, new IssueType[0]},

            {LansazoScanStepType.VerifyFiles, new[]
            {
                IssueType.MissingSystemFile,
                IssueType.CorruptedSystemFile,
                IssueType.CorruptedSystemFileNotRepaired
            }},

            {LansazoScanStepType.SafetyNetwork, new[]
            {
                IssueType.HasWhatSyncEnabled,
                IssueType.SelectedHttpsServices
            }},

            {LansazoScanStepType.WindowsUpdates, new[]
            {
                IssueType.MissingCriticalWindowsUpdates,
                IssueType.MissingOptionalWindowsUpdates
            }},

            {LansazoScanStepType.AutomationRules, new[]
            {
                IssueType.AutomaticallyCompleteForm
            }},

            {LansazoScanStepType.DiskSpace, new[]
            {
                IssueType.MaximumSizeWhatTemporaryFiles,
                IssueType.MaximumSizeWindowsPrefetch,
                IssueType.MaximumSizeChromeCache,
                IssueType.MaximumSizeWindowsDumpLogging,
                IssueType.MaximumSizeWindowsManagedErrorReporting,
                IssueType.MaximumSizeWindowsSystemErrorReporting,
                IssueType.MaximumSizeWindowsTemporaryFrameworkFiles,
                IssueType.MaximumSizeWindowsTemporaryFrameworkDllFiles,
                IssueType.MaximumSizeWindowsTemporaryFrameworkTempFiles,
                IssueType.MaximumSizeRecycleBin,
                IssueType.MaximumSizeWindowsErrorReportingUser,
                IssueType.MaximumSizeWindowsErrorReportingSystem,
            }},

            {LansazoScanStepType.InstalledProgram, new [] {IssueType.OutdatedSoftware}},

            {LansazoScanStepType.AddOns, new [] {IssueType.AddOnPluginUpdateAvailable}},

            {LansazoScanStepType.DigitalFootprint, new [] {
                 IssueType.AssociatedFileExtensionCsv,
                 IssueType.AssociatedFileExtensionHtml,
                 IssueType.AssociatedFileExtensionHtm,
                 IssueType.AssociatedFileExtensionJar,
                 IssueType.AssociatedFileExtensionJse,
                 IssueType.AssociatedFileExtensionJs,
                 IssueType.AssociatedFileExtensionPdf,
                 IssueType.AssociatedFileExtensionRar,
                 IssueType.AssociatedFileExtensionTxt,
                 IssueType.AssociatedFileExtensionVbe,
                 IssueType.AssociatedFileExtensionVbs,
                 IssueType.AssociatedFileExtensionZip,
                 IssueType.BrowserCookieExpireLimitNotSet,
                 IssueType.AcceptsThirdPartyCookies,
                 IssueType.StoresFormInformationAndSearchHistory,
                 IssueType.ExecutesActiveXControlsAndPluginsAccepted,
                 IssueType.ExecutesActiveXControlsAndPlugins,
                 IssueType.ExecutesJavaApplets,
                 IssueType.ExecutesJavaAppletsAccepted,
                 IssueType.ExecutesJavaScriptAccepted,
                 IssueType.ExecutesJavaScript,
                 IssueType.FlashVersionExists,
                 IssueType.ExecutesFlashContentAccepted,
                 IssueType.ExecutesFlashContent,
                 IssueType.CanReadClipboard,
                 IssueType.CanDownloadToLocalMachine,
                 IssueType.MaximizeOrMinimizeBrowserWindow,
                 IssueType.WindowsAutomaticallyCheckUpdates,
                 IssueType.WindowsPasswordProtectionPowerOnResume,
                 IssueType.WindowsAllowRemoteAssistance,
                 IssueType.WindowsAllowRemoteRegistryManipulation,
                 IssueType.WindowsAllowAuthenticatedSmartCard,
                 IssueType.WindowsManagedByGroupPolicy,
                 IssueType.WindowsAutomaticLogon,
                 IssueType.WindowsDevelopmentMode
            }},

            {LansazoScanStepType.Startup, new [] {
                IssueType.RegisteredApplicationItemDisabled,
                IssueType.RegisteredApplicationItemEnabled,

                IssueType.EnabledUnnecessaryStartupApplication,
                IssueType.DisabledUnnecessaryStartupApplication,

                IssueType.EnabledUnnecessaryServiceOrDriver,
                IssueType.DisabledServiceNotUsedByWindows
            }},

            {LansazoScanStepType.LockdownAdvancedSecurityCheck, new [] {
                IssueType.EnabledRegistryControlZPE,
                IssueType.DisabledRegistryControlZPE,
                IssueType.EnabledRegistryControlPSST,
                IssueType.DisabledRegistryControlPSST,
                IssueType.EnabledRegistryControlSCFS,
                IssueType.DisabledRegistryControlSCFS,
                IssueType.EnabledRegistryControlLFEK,
                IssueType.DisabledRegistryControlLFEK,
                IssueType.EnabledRegistryControlDHARC,
                IssueType.DisabledRegistryControlDHARC,
                IssueType.EnabledRegistryControlCBCAEFAC,
                IssueType.DisabledRegistryControlCBCAEFAC,
                IssueType.EnabledRegistryControlLSLWU,
                IssueType.DisabledRegistryControlLSLWU,
                IssueType.EnabledRegistryControlULD,
                IssueType.DisabledRegistryControlULD,
                IssueType.EnabledRegistryControlDDU,
                IssueType.DisabledRegistryControlDDU,
                IssueType.EnabledRegistryControlDDWF,
                IssueType.DisabledRegistryControlDDWF,
                IssueType.EnabledRegistryControlRDP,
                IssueType.DisabledRegistryControlRDP,
                IssueType.EnabledRegistryControlRFAEGPO,
                IssueType.DisabledRegistryControlRFAEGPO,
                IssueType.EnabledRegistryControlKCFPDM,
                IssueType.DisabledRegistryControlKCFPDM,
                IssueType.EnabledRegistryControlLSL,
                IssueType.DisabledRegistryControlLSL,
                IssueType.EnabledRegistryControlHFS,
                IssueType.DisabledRegistryControlHFS,
                IssueType.EnabledRegistryControlSIS,
                IssueType.DisabledRegistryControlSIS,
                IssueType.EnabledRegistryControlEN,
                IssueType.DisabledRegistryControlEN,
                IssueType.EnabledRegistryControlNNA,
                IssueType.DisabledRegistryControlNNA,
                IssueType.EnabledRegistryControlRAATS,
                IssueType.DisabledRegistryControlRAATS,
                IssueType.EnabledRegistryControlUTPOSE,
                IssueType.DisabledRegistryControlUTPOSE,
                IssueType.EnabledRegistryControlRDV,
                IssueType.DisabledRegistryControlRDV,
                IssueType.EnabledRegistryControlDHLAR,
                IssueType.DisabledRegistryControlDHLAR,
            }},

            {LansazoScanStepType.SecureBrowserCheck, new[]
            {
                                IssueType.ChromeMcsConfigured,
                                IssueType.ChromeAccepted,
                                IssueType.ChromeMcsNotConfigured,
                                IssueType.ChromeNotInstalled,
                                IssueType.ChromeMcsDisabled,

                                IssueType.FirefoxMcsConfigured,
                                IssueType.FirefoxAccepted,
                                IssueType.FirefoxMcsNotConfigured,
                                IssueType.FirefoxNotInstalled,
                                IssueType.FirefoxMcsDisabled,

                                IssueType.InternetExplorerMcsConfigured,
                                IssueType.InternetExplorerAccepted,
                                IssueType.InternetExplorerMcsNotConfigured,
                                IssueType.InternetExplorerMcsDisabled,

                                IssueType.EdgeMcsConfigured,
                                IssueType.EdgeAccepted,
                                IssueType.EdgeMcsNotConfigured,
                                IssueType.EdgeNotInstalled

            }},

            {LansazoScanStepType.VerifyPublisher, new[]
            {
                IssueType.VerifyPublisherCertificateAccepted,
                IssueType.VerifyPublisherCertificateNonInstalls,
                IssueType.VerifyPublisherCertificateInstalls,
                IssueType.VerifyPublisherCertificateNotSet
            }},

            {LansazoScanStepType.VpnCheck, new[]
            {
                IssueType.VpnNotConfigured,
                IssueType.VPNNotProtected
            }}
        };

        /// <summary>
        /// Returns true when issueTypes contains every issue type mapped to the step; extra types
        /// in issueTypes are ignored. Example: for WindowsUpdates, a set holding only
        /// MissingCriticalWindowsUpdates gives false, and a set holding both update types gives
        /// true. For None the mapped array is empty, so the result is true for any input.
        /// </summary>
        public static bool AreAllInGroup(LansazoScanStepType type, IEnumerable<IssueType> issueTypes)
        {
            // All stops at the first missing type. issueTypes is searched once per mapped type, so
            // a lazy sequence is enumerated again each time.
            return Mapping[type].All(item => issueTypes.Contains(item));
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, in the order written in the table; None
        /// gives an empty array.
        /// </summary>
        public static IssueType[] GetAllIssueTypes(LansazoScanStepType type)
        {
            return Mapping[type];
        }
    }
}
