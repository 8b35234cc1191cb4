using System;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Real-time protection of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class RealTimeProtection : Proxy<IRealTimeProtection>, IRealTimeProtection
    {
        public RealTimeProtection(IMessenger messenger) : base(messenger)
        {
        }

        public void StartProtection() => Call(nameof(StartProtection));
        public void StopProtection() => Call(nameof(StopProtection));
        public bool IsActive() => Call<bool>(nameof(IsActive));
        public void DisableProtectionPermanently() => Call(nameof(DisableProtectionPermanently));
        public void EnableProtectionPermanently() => Call(nameof(EnableProtectionPermanently));
        public bool IsProtectionPermanentlyDisabled() => Call<bool>(nameof(IsProtectionPermanentlyDisabled));
        public RtpScanCounters GetScanCounters() => Call<RtpScanCounters>(nameof(GetScanCounters));
        public void ResetScanCounters() => Call(nameof(ResetScanCounters));
        public void SetActionForBehaviorDetection(string behaviorDetectionId, ActionOnDetection action) => Call(nameof(SetActionForBehaviorDetection), behaviorDetectionId, action);
        public void SetIgnoreAlwaysForBehaviorDetection(string behaviorDetectionId) => Call(nameof(SetIgnoreAlwaysForBehaviorDetection), behaviorDetectionId);
        public event EventHandler<ProtectionStatus> StatusChanged { add => Subscribe(nameof(StatusChanged), value); remove => Unsubscribe(nameof(StatusChanged), value); }
        public event EventHandler<RtpScanItem> OnMalwareDetected { add => Subscribe(nameof(OnMalwareDetected), value); remove => Unsubscribe(nameof(OnMalwareDetected), value); }
        public event EventHandler<RtpFileAccessItem> OnFileAccessBlocked { add => Subscribe(nameof(OnFileAccessBlocked), value); remove => Unsubscribe(nameof(OnFileAccessBlocked), value); }
        public event EventHandler<RemediationItem> RemediationFinished { add => Subscribe(nameof(RemediationFinished), value); remove => Unsubscribe(nameof(RemediationFinished), value); }
        public event EventHandler RebootNeeded { add => Subscribe(nameof(RebootNeeded), value); remove => Unsubscribe(nameof(RebootNeeded), value); }
        public event EventHandler<BehaviorDetection> OnBehaviorDetection { add => Subscribe(nameof(OnBehaviorDetection), value); remove => Unsubscribe(nameof(OnBehaviorDetection), value); }
        public event EventHandler QuickScanNeeded { add => Subscribe(nameof(QuickScanNeeded), value); remove => Unsubscribe(nameof(QuickScanNeeded), value); }
    }
}
