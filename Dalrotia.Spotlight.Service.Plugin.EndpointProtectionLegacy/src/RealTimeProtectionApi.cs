/*
 * Adapts the endpoint protection SDK's real-time protection to the IRealTimeProtectionApi
 * interface. It queries the protection state, starts and stops protection, and sets the action or
 * an always-ignore rule for a behavior detection. It also relays five SDK events (malware
 * detected, remediation finished, behavior detection, status change and quick scan needed) after
 * converting their payloads into the plugin interface types. The constructor tries to create a
 * shared SDK RealTimeProtection instance. If that fails, it subscribes to Connected and retries on
 * each connection until it succeeds, then unsubscribes. Every public operation runs through
 * _epSdkApi.Invoke and reads the shared instance, so each one depends on creation having
 * succeeded.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Serilog;
using ActionOnDetection = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.ActionOnDetection;
using BehaviorDetection = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.BehaviorDetection;
using ProtectionStatus = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.ProtectionStatus;
using RemediationItem = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.RemediationItem;
using RtpScanItem = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.RtpScanItem;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class RealTimeProtectionApi : IRealTimeProtectionApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Stays null until CreateRealTimeProtectionInstance succeeds; OnConnected may assign it
        /// later, so it is not readonly.
        /// </summary>
        private IRealTimeProtection _realTimeProtection;

        public event EventHandler<RtpScanItem> MalwareDetected;

        public event EventHandler<RemediationItem> RemediationFinished;

        public event EventHandler<BehaviorDetection> BehaviorDetection;

        public event EventHandler<ProtectionStatus> StatusChanged;

        public event EventHandler QuickScanNeeded;

        private readonly ILogger _logger = LoggerFactory.GetLogger<RealTimeProtectionApi>(Component.AntispywareEngine);

        public RealTimeProtectionApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // On failure, OnConnected is subscribed before null is stored, so creation is retried
            // when the SDK next reports a connection.
            _realTimeProtection = CreateRealTimeProtectionInstance().Match(
                instance => instance,
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create RealTimeProtection instance.");
                    return null;
                });
        }

        /// <summary>
        /// Reads the shared instance inside Invoke; RealTimeProtectionInstance throws
        /// NotConnectedException there when no instance has been created yet.
        /// </summary>
        public Result<bool, EpSdkError> IsActive() =>
            _epSdkApi.Invoke(() => RealTimeProtectionInstance.IsActive());

        public Result<bool, EpSdkError> SetActionForBehaviorDetection(string behaviorDetectionId,
            ActionOnDetection action)
        {
            return _epSdkApi.Invoke(() =>
            {
                // The action is converted first; an ActionOnDetection value outside the four
                // mapped cases throws ArgumentOutOfRangeException inside the Invoke delegate
                // before the SDK is called.
                RealTimeProtectionInstance.SetActionForBehaviorDetection(behaviorDetectionId, ToSdkActionOnDetection(action));
                return true;
            });
        }
        
        public Result<bool, EpSdkError> SetIgnoreAlwaysForBehaviorDetection(string behaviorDetectionId)
        {
            return _epSdkApi.Invoke(() =>
            {
                // Returns true once the SDK call returns; the Id is passed through without any
                // check here.
                RealTimeProtectionInstance.SetIgnoreAlwaysForBehaviorDetection(behaviorDetectionId);
                return true;
            });
        }

        public Result<bool, EpSdkError> StartProtection()
        {
            return _epSdkApi.Invoke(() =>
            {
                // As with the other commands, the SDK call returns nothing, so true is returned
                // after it finishes.
                RealTimeProtectionInstance.StartProtection();
                return true;
            });
        }

        public Result<bool, EpSdkError> StopProtection()
        {
            return _epSdkApi.Invoke(() =>
            {
                RealTimeProtectionInstance.StopProtection();
                return true;
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            _realTimeProtection = CreateRealTimeProtectionInstance().Match(
                instance =>
                {
                    // Unsubscribes only when creation succeeds. A failure logs the error and
                    // leaves the handler attached, so each later Connected event retries; a
                    // success stops further retries.
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    _logger.Error("Failed to create RealTimeProtection instance");
                    return null;
                });
           
        }

        private Result<IRealTimeProtection, EpSdkError> CreateRealTimeProtectionInstance()
        {
            return _epSdkApi.Invoke<IRealTimeProtection>(() =>
            {
                // Each handler is attached once to the new instance and raises this class's
                // matching event only when that event has subscribers.
                var realTimeProtection = new RealTimeProtection((EppClient)_epSdkClient);
                
                realTimeProtection.OnMalwareDetected += (sender, args) =>
                    MalwareDetected?.Invoke(sender, ToRtpScanItem(args));
                realTimeProtection.RemediationFinished += (sender, args) =>
                    RemediationFinished?.Invoke(sender, ToRemediationItem(args));
                realTimeProtection.OnBehaviorDetection += (sender, args) =>
                    BehaviorDetection?.Invoke(sender, ToBehaviorDetection(args));
                // ToProtectionStatus throws for any SDK status other than Inactive or Active.
                // Because it runs inside this handler, the exception propagates out of the SDK's
                // event invocation and StatusChanged is not raised.
                realTimeProtection.StatusChanged += (sender, args) =>
                    StatusChanged?.Invoke(sender, ToProtectionStatus(args));
                // QuickScanNeeded forwards the SDK's event args unchanged, since no conversion is
                // needed.
                realTimeProtection.QuickScanNeeded += (sender, args) => QuickScanNeeded?.Invoke(sender, args);

                return realTimeProtection;
            });
            
        }

        /// <summary>
        /// Central access point for the shared instance; it converts the null, not-yet-created
        /// state into a NotConnectedException for the caller.
        /// </summary>
        private IRealTimeProtection RealTimeProtectionInstance =>
             _realTimeProtection ?? throw new NotConnectedException();

        private RtpScanItem ToRtpScanItem(global::Dalrotia.EndpointProtection.RtpScanItem sdkRtpScanItem)
        {
            return new RtpScanItem
            {
                Pid = sdkRtpScanItem.Pid,
                FilePath = sdkRtpScanItem.FilePath,
                MalwareName = sdkRtpScanItem.MalwareName,
                ScanResult = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.RtpScanResult)sdkRtpScanItem.ScanResult,
                ErrorNumber = sdkRtpScanItem.ErrorNumber
            };
        }

        /// <summary>
        /// Copies each field of the remediation result one by one, with no conversion.
        /// </summary>
        private RemediationItem ToRemediationItem(global::Dalrotia.EndpointProtection.RemediationItem sdkRemediationItem)
        {
            return new RemediationItem
            {
                FilePath = sdkRemediationItem.FilePath,
                MalwareName = sdkRemediationItem.MalwareName,
                QuarantineGroupId = sdkRemediationItem.QuarantineGroupId,
                IsGeneric = sdkRemediationItem.IsGeneric,
                Success = sdkRemediationItem.Success,
                RescueMediumNeeded = sdkRemediationItem.RescueMediumNeeded,
                RebootNeeded = sdkRemediationItem.RebootNeeded,
                IsRestartOfRemediationAfterRebootNeeded = sdkRemediationItem.IsRestartOfRemediationAfterRebootNeeded,
                ConfigWasChanged = sdkRemediationItem.ConfigWasChanged
            };
        }

        private global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.BehaviorDetection
            ToBehaviorDetection(global::Dalrotia.EndpointProtection.BehaviorDetection sdkBehaviorDetection)
        {
            // The type is spelled out in full because BehaviorDetection is also the name of this
            // class's event; the fields are copied unchanged.
            return new global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.BehaviorDetection
            {
                Id = sdkBehaviorDetection.Id,
                Pid = sdkBehaviorDetection.Pid,
                FilePath = sdkBehaviorDetection.FilePath,
                ParentProcessId = sdkBehaviorDetection.ParentProcessId,
                ParentProcessPath = sdkBehaviorDetection.ParentProcessPath,
                MalwareName = sdkBehaviorDetection.MalwareName,
                TriggerInfo = sdkBehaviorDetection.TriggerInfo
            };
        }

        private global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.ProtectionStatus ToProtectionStatus(global::Dalrotia.EndpointProtection.ProtectionStatus sdkProtectionStatus)
        {
            // Only Inactive and Active are mapped, by name; any other SDK value, including an
            // undefined numeric value, falls through to the default branch and throws.
            switch (sdkProtectionStatus)
            {
                case global::Dalrotia.EndpointProtection.ProtectionStatus.Inactive:
                {
                    return global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.ProtectionStatus.Inactive;
                }
                case global::Dalrotia.EndpointProtection.ProtectionStatus.Active:
                {
                    return global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.ProtectionStatus.Active;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(sdkProtectionStatus), sdkProtectionStatus, null);
            }
        }

        private global::Dalrotia.EndpointProtection.ActionOnDetection ToSdkActionOnDetection(global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.ActionOnDetection actionOnDetection)
        {
            // Maps the four actions by name instead of by cast, so the numeric values of the two
            // enums need not match; any other value throws ArgumentOutOfRangeException.
            switch (actionOnDetection)
            {
                case global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.ActionOnDetection.Repair:
                {
                    return global::Dalrotia.EndpointProtection.ActionOnDetection.Repair;
                }
                case global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.ActionOnDetection.Quarantine:
                {
                    return global::Dalrotia.EndpointProtection.ActionOnDetection.Quarantine;
                }
                case global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.ActionOnDetection.Allow:
                {
                    return global::Dalrotia.EndpointProtection.ActionOnDetection.Allow;
                }
                case global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp.ActionOnDetection.Block:
                {
                    return global::Dalrotia.EndpointProtection.ActionOnDetection.Block;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(actionOnDetection), actionOnDetection, null);
            }
        }
    }
}
