/*
 * Declares control of real-time protection: start, stop and a status check. It raises events for
 * detected malware, finished remediation, behavior detections, status changes and a needed quick
 * scan. It also sets an action, or an always-ignore, for one behavior detection id.
 */
using Dalrotia.EndpointProtection;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IRealTimeProtectionApi
    {
        event System.EventHandler<RtpScanItem> MalwareDetected;
        event System.EventHandler<RemediationItem> RemediationFinished;
        event System.EventHandler<BehaviorDetection> BehaviorDetection;
        event System.EventHandler<ProtectionStatus> StatusChanged;
        event System.EventHandler QuickScanNeeded;
        Functional.Result<bool, EpSdkError> IsActive();
        Functional.Result<bool, EpSdkError> SetActionForBehaviorDetection(string behaviorDetectionId, ActionOnDetection action);
        Functional.Result<bool, EpSdkError> SetIgnoreAlwaysForBehaviorDetection(string behaviorDetectionId);
        Functional.Result<bool, EpSdkError> StartProtection();
        Functional.Result<bool, EpSdkError> StopProtection();
    }
}
