using System;
using MessageRpc.Net;
using Dalrotia.EndpointProtection;

namespace Dalrotia.EndpointProtection
{
    public interface IRealTimeProtection
    {
        /// <summary>
        /// Starting is unmarked while stopping is Admin, so any client can switch protection on.
        /// </summary>
        void StartProtection();

        [Security(SecurityLevel.Admin)]
        void StopProtection();

        bool IsActive();

        /// <summary>
        /// Admin only, yet EnableProtectionPermanently below carries no Security level.
        /// </summary>
        [Security(SecurityLevel.Admin)]
        void DisableProtectionPermanently();

        void EnableProtectionPermanently();

        bool IsProtectionPermanentlyDisabled();

        RtpScanCounters GetScanCounters();

        /// <summary>
        /// Unmarked, so any client can zero the counters that GetScanCounters returns.
        /// </summary>
        void ResetScanCounters();

        /// <summary>
        /// No Security level here, while SetIgnoreAlwaysForBehaviorDetection for the same detection
        /// ID is Admin.
        /// </summary>
        void SetActionForBehaviorDetection(string behaviorDetectionId, ActionOnDetection action);

        [Security(SecurityLevel.Admin)]
        void SetIgnoreAlwaysForBehaviorDetection(string behaviorDetectionId);

        /// <summary>
        /// Notify about RTP status changes if it was started or stopped and if the RTP is permanently disabled
        /// </summary>
        event EventHandler<ProtectionStatus> StatusChanged;

        /// <summary>
        /// Notify about detections (malware, backdoor, riskware, etc.)
        /// </summary>
        event EventHandler<RtpScanItem> OnMalwareDetected;

        /// <summary>
        /// Notify its clients about every file access that got blocked to let them collect protection
        /// statistics
        /// </summary>
        event EventHandler<RtpFileAccessItem> OnFileAccessBlocked;

        /// <summary>
        /// Notify its clients about the outcome of a remediation
        /// </summary>
        event EventHandler<RemediationItem> RemediationFinished;

        /// <summary>
        /// Notify clients that system reboot is required
        /// </summary>
        event EventHandler RebootNeeded;

        /// <summary>
        /// Notify its clients of behavior detections that are action asks for
        /// </summary>
        event EventHandler<BehaviorDetection> OnBehaviorDetection;

        /// <summary>
        /// Fires when RTP recognizes the need for a quick scan due to some detection
        /// </summary>
        event EventHandler QuickScanNeeded;
    }
}
