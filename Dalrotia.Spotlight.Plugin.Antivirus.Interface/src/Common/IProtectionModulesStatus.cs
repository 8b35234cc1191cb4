/*
 * Contract for reading and changing protection module state and for raising events when malware is
 * detected or web access and downloads are blocked. It also defines the enums for the action taken
 * on a detection and for a detection's outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public interface IProtectionModulesStatus
    {
        event EventHandler StatusChanged;

        event EventHandler<DetectionItem> MalwareDetected;

        event EventHandler RebootNeeded;

        event EventHandler RescueMediumNeeded;

        event EventHandler<BehaviorBasedDetectionItem> MalwareBehaviorDetected;

        event EventHandler<string> DeniedDomainBlocked;

        event EventHandler<MaliciousFileDownload> MaliciousFileDownloadBlocked;

        event EventHandler<MaliciousWebAccess> MaliciousWebAccessBlocked;

        event EventHandler<InvalidCertificate> InvalidCertificate;

        /// <summary>
        /// Returns nothing, so any refreshed values must be read afterwards through the getters or
        /// the StatusChanged event.
        /// </summary>
        void Refresh();

        List<ProtectionModule> GetStatus();

        /// <summary>
        /// Asynchronous. The returned task completes with an AntivirusModuleResult that reports
        /// success or the kind of failure.
        /// </summary>
        Task<AntivirusModuleResult> SetStatus(AntivirusModule module, AntivirusModuleStatus status);

        /// <summary>
        /// Returns Maybe, so callers must handle the case where there is no overall status.
        /// </summary>
        Maybe<AntivirusOverallStatus> GetOverallStatus();

        /// <summary>
        /// Identifies the detection by its string id and applies the given DetectionAction to it.
        /// </summary>
        void ReactOnBehaviorDetection(string detectionId, DetectionAction action);
    }

    [Serializable]
    public enum DetectionAction
    {
        /// <summary>
        /// Allow is 0, so an unset DetectionAction reads as Allow and not None.
        /// </summary>
        Allow,
        AlwaysAllow,
        Block,
        None,
        NotifyOnly,
        KillProcess,
        ResumeProcess,
        ExcludeApplication
    }

    [Serializable]
    public enum DetectionStatus
    {
        /// <summary>
        /// None is 0, so an unset DetectionStatus reads as None.
        /// </summary>
        None,
        Cleaned,
        Fixed,
        NotFixed,
        Active,
        Repaired,
        NotRepaired
    }
}
