/*
 * Bridges a VPN backend service and host clients: the constructor forwards every public event to
 * clients through SendEvent and subscribes handlers to named backend notifications, which parse
 * the message params, update cached fields and raise those events. Most client calls start a
 * backend request on a thread-pool thread and return Ok at once, so results reach clients only as
 * events. Status, license, grace period and the selected region are cached in fields shared by
 * request tasks and notification handlers. A backend reconnect refreshes regions, selected region,
 * traffic and IP.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Configuration.Plugin;
using Dalrotia.Spotlight.Service.Plugin.Vpn.WindowsService;
using Dalrotia.Win.Messaging;
using DryIocAttributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Services
{
    [ExportEx(typeof(IVpnServiceHost))]
    public class VpnServiceHost : HostBaseService, IVpnServiceHost
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnServiceHost>(Component.Vpn);

        private readonly IVpnService _vpnService;
        private readonly IVpnServiceController _vpnServiceController;
        private readonly IGlobalSettings _settings;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Together with _serviceControlCts this tracks the single restart in flight;
        /// StopRunningServiceControlTask cancels and waits on both before a new restart replaces
        /// them or the host is disposed.
        /// </summary>
        private Task _serviceControlTask;
        private CancellationTokenSource _serviceControlCts;
        /// <summary>
        /// Reported by GetLicense until a license notification carries a parseable grace_period;
        /// later notifications without one keep the last value.
        /// </summary>
        private TimeSpan _gracePeriod = TimeSpan.FromSeconds(300);
        /// <summary>
        /// Filled from a uiSettings reply or notification and used by ConnectVpn when the caller
        /// gives no Id; null until one arrives.
        /// </summary>
        private string _lastConnectedRegion;

        /// <summary>
        /// Both caches hold their enum's default value until the first status or license
        /// notification arrives.
        /// </summary>
        private VpnConnectionStatus _connectionStatus;
        private VpnLicenseType _licenseType;

        public VpnServiceHost(IHostCommunicationService communicationService, IVpnService vpnService, IVpnServiceController vpnServiceController, IGlobalSettings settings, ITaskRunner taskRunner) : base(communicationService)
        {
            _vpnService = vpnService;
            _vpnServiceController = vpnServiceController;
            _settings = settings;
            _taskRunner = taskRunner;

            // Raising any of these events also pushes it to clients under the same name; they are
            // wired before the backend subscriptions so forwarding is in place when the first
            // notification comes in.
            StatusChanged += (sender, args) => { SendEvent("StatusChanged", args); };
            RegionsChanged += (sender, args) => { SendEvent("RegionsChanged", args); };
            LicenseChanged += (sender, args) => { SendEvent("LicenseChanged", args); };
            LatencyChanged += (sender, args) => { SendEvent("LatencyChanged", args); };
            IpRefreshed += (sender, args) => { SendEvent("IpRefreshed", args); };
            SelectedRegionChanged += (sender, args) => { SendEvent("SelectedRegionChanged", args); };
            TrafficChanged += (sender, args) => { SendEvent("TrafficChanged", args); };
            DisconnectTimerChanged += (sender, args) => { SendEvent("DisconnectTimerChanged", args); };

            // The traffic/get topic has the same name as the request RefreshTraffic sends, so
            // traffic data can arrive either as a reply or as a notification.
            _vpnService.Subscribe("status", OnStatusChanged);
            _vpnService.Subscribe("users/currentUser/license", OnLicenseChanged);
            _vpnService.Subscribe("latency", OnLatencyProbingComplete);
            _vpnService.Subscribe("ipAddressRefreshed", OnIpRefreshed);
            _vpnService.Subscribe("uiSettingsChanged", OnUiSettingsChanged);
            _vpnService.Subscribe("traffic/get", OnTrafficChanged);
            _vpnService.Subscribe("disconnectTimer", OnDisconnectTimerChanged);
            // When the backend connection is restored, all cached data is requested again through
            // RefreshVpnData.
            _vpnService.Reconnected += VpnServiceReconnected;

            // Starts a background fetch of the selected region so _lastConnectedRegion can be
            // filled before the first ConnectVpn.
            RefreshSelectedRegion();
        }

        protected override Type ClientServiceType => typeof(IVpnServiceClient);

        public event EventHandler<VpnConnectionStatusEventArgs> StatusChanged;
        public event EventHandler<VpnRegionsEventArgs> RegionsChanged;
        public event EventHandler<VpnLicenseEventArgs> LicenseChanged;
        public event EventHandler<VpnLatencyEventArgs> LatencyChanged;
        public event EventHandler<VpnIpEventArgs> IpRefreshed;
        public event EventHandler<VpnSelectedRegionEventArgs> SelectedRegionChanged;
        public event EventHandler<VpnTrafficEventArgs> TrafficChanged;
        public event EventHandler<VpnDisconnectTimerEventArgs> DisconnectTimerChanged;

        public DefaultResponse ConnectVpn(VpnConnectionArgs args)
        {
            // The connect request runs in the background and Ok is returned before it finishes;
            // the outcome reaches clients through StatusChanged.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                // An explicit region Id takes precedence; otherwise the last selected region is
                // sent, which is null if none has been fetched yet.
                JToken response = await _vpnService.Request("connect", new JObject
                {
                    ["id"] = args.Id ?? _lastConnectedRegion,
                    ["host"] = args.Host,
                    ["port"] = args.Port,
                    ["protocol"] = args.Protocol,
                    ["latency"] = args.Latency,
                    ["trigger_source"] = args.TriggerSource
                });
                // A null reply is reported as Disconnected with VpnServiceError and an empty
                // message, through the same event a status notification would raise.
                if (response == null)
                {
                    StatusChanged?.Invoke(this,
                        new VpnConnectionStatusEventArgs
                        {
                            Status = VpnConnectionStatus.Disconnected, ErrorCode = VpnErrorCode.VpnServiceError,
                            Message = string.Empty
                        });
                }
            });

            // The time is written in UTC when the connect is requested, before the background
            // request has any result.
            _settings.Write(SettingsSections.WiFiProtection, VpnKeys.LastConnect, DateTime.UtcNow);

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public DefaultResponse DisconnectVpn()
        {
            // The request is started without awaiting, so Ok is returned whatever the backend
            // does.
            _vpnService.Request("disconnect");

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        /// <summary>
        /// Returns the status cached by OnStatusChanged; the backend is not queried.
        /// </summary>
        public VpnConnectionStatusResponse GetStatus()
        {
            return new VpnConnectionStatusResponse
            {
                Status = _connectionStatus,
                Response = EResponse.Ok
            };
        }

        public DefaultResponse RefreshRegions()
        {
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                try
                {
                    JToken response = await _vpnService.Request("regions/get");
                    // A null reply raises nothing and skips latency probing; any exception,
                    // including a failed ToObject, is only logged because the caller already has
                    // its Ok.
                    if (response != null)
                    {
                        var regions = response.ToObject<RegionList>();
                        RegionsChanged?.Invoke(this,
                            new VpnRegionsEventArgs
                            {
                                Regions = regions
                            });
                        // Probing starts only after the new region list has been raised; its
                        // results come back later through OnLatencyProbingComplete.
                        ProbeLatency();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, @"Error refreshing region list.");
                }
            });

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public VpnLicenseResponse GetLicense()
        {
            // GracePeriod is sent in seconds, e.g. the 300-second default reports 300.
            return new VpnLicenseResponse
            {
                LicenseType = _licenseType,
                GracePeriod = _gracePeriod.TotalSeconds,
                Response = EResponse.Ok
            };
        }

        public DefaultResponse RefreshIp()
        {
            // Catch.All guards only the start of the background request; the refreshed address
            // arrives later through the ipAddressRefreshed notification.
            Catch.All(() =>
            {
                _taskRunner.StartOnThreadPoolThread(async () => { await _vpnService.Request("refreshIPAddress"); });
            }, _logger);

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public DefaultResponse RefreshSelectedRegion()
        {
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                try
                {
                    JToken response = await _vpnService.Request("uiSettings/get");
                    // The reply is cast to JObject, so a non-object reply throws and is logged; a
                    // missing selectedRegion key leaves the cached region unchanged and raises
                    // nothing.
                    if (response != null && ((JObject) response).ContainsKey("selectedRegion"))
                    {
                        _lastConnectedRegion = response["selectedRegion"]?.ToString();
                        SelectedRegionChanged?.Invoke(this,
                            new VpnSelectedRegionEventArgs
                            {
                                Id = _lastConnectedRegion
                            });
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, @"Error getting selected region.");
                }
            });

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public DefaultResponse RefreshTraffic()
        {
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                try
                {
                    JToken response = await _vpnService.Request("traffic/get");

                    // A null reply raises nothing; otherwise the reply is deserialized into
                    // TrafficData and raised the same way as a traffic notification.
                    if (response != null)
                    {
                        var trafficData = response.ToObject<TrafficData>();

                        TrafficChanged?.Invoke(this,
                            new VpnTrafficEventArgs
                            {
                                TrafficData = trafficData
                            });
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, @"Error getting selected region.");
                }
            });

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public DefaultResponse RestartVpnService()
        {
            // Cancels and waits for any earlier restart first, so only one restart is tracked;
            // this call blocks until that earlier task has ended.
            StopRunningServiceControlTask();

            // A new source is made for each restart because the previous one may already be
            // cancelled.
            _serviceControlCts = new CancellationTokenSource();
            _serviceControlTask = _taskRunner.RunOnThreadPoolThread(async () =>
            {
                try
                {
                    // Cancellation requested by StopRunningServiceControlTask surfaces here as
                    // OperationCanceledException and is logged, not rethrown.
                    await _vpnServiceController.RestartVpnServiceAsync(_serviceControlCts.Token);
                }
                catch (OperationCanceledException oe)
                {
                    _logger.Error(oe, "Failed to restart the Vpn service in time.");
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Failed to restart Vpn service.");
                }
            }, _serviceControlCts.Token);

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public DefaultResponse GuiOpenedTrigger(VpnGuiOpenedArgs guiOpenedArgs)
        {
            // The trigger source is sent as its ToString text; the request is not awaited.
            _vpnService.Request("trackGuiOpenedTrigger", guiOpenedArgs.TriggerSource.ToString());

            return new DefaultResponse
            {
                Response = EResponse.Ok
            };
        }

        public DefaultResponse TileOpened()
        {
            // Only records the tile-open time in UTC; the backend is not contacted.
            _settings.Write(SettingsSections.WiFiProtection, VpnKeys.LastTileOpen, DateTime.UtcNow);

            return DefaultResponse.Ok;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup exists, so a call with false does nothing.
            if (!disposing)
            {
                return;
            }

            // Cancels and waits for a pending restart so it does not outlive the host.
            StopRunningServiceControlTask();
        }

        [SuppressMessage("ReSharper", "ObjectCreationAsStatement", Justification = "Fire and forget")]
        private void ProbeLatency()
        {
            // Fire-and-forget: the latency results arrive through the latency notification, not
            // from this call.
            Catch.All(() =>
            {
                _taskRunner.StartOnThreadPoolThread(async () => { await _vpnService.Request("regions/latency"); });
            }, _logger);
        }

        [SuppressMessage("ReSharper", "ObjectCreationAsStatement", Justification = "Five and dorget")]
        private void RefreshVpnData()
        {
            // Each refresh starts its own background request and returns at once, so none waits
            // for another's result.
            RefreshRegions();
            RefreshSelectedRegion();
            RefreshTraffic();
            RefreshIp();
        }

        private void VpnServiceReconnected(object sender, EventArgs e)
        {
            RefreshVpnData();
        }

        private void OnStatusChanged(Message message)
        {
            try
            {
                JToken args = GetMessageParams(message);

                // A missing status throws and is logged, leaving the cached status unchanged and
                // raising no event; missing error or message fall back to empty strings.
                JToken status = args["status"] ?? throw new InvalidOperationException("Status is null");
                // The cache is updated before the event is raised, so a handler calling GetStatus
                // sees the new value.
                _connectionStatus = ConvertToConnectionStatus(status.ToString());
                JToken error = args["error"] ?? string.Empty;
                JToken errorMessage = args["message"] ?? string.Empty;
                // ErrorCode is set only when error parses as an int that is a defined
                // VpnErrorCode; otherwise it is 0, e.g. both "abc" and an undefined number give 0.
                StatusChanged?.Invoke(this, new VpnConnectionStatusEventArgs
                {
                    Status = _connectionStatus,
                    ErrorCode = int.TryParse(error.ToString(), out int errorCode) && Enum.IsDefined(typeof(VpnErrorCode), errorCode) ? (VpnErrorCode) errorCode : 0,
                    Message = errorMessage.ToString()
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting current status from message : {@Message}", message);
            }
        }

        private VpnLicenseType ExtractLicenseType(Message message)
        {
            JToken args = GetMessageParams(message);

            // A missing type throws, which stops OnLicenseChanged before it reads the grace period
            // or changes any field.
            JToken licenseType = args["type"] ?? throw new InvalidOperationException("License type is null");
            return ConvertToLicenseType(licenseType.ToString());
        }

        private TimeSpan ExtractGracePeriod(Message message, TimeSpan defaultValue)
        {
            // Unlike GetMessageParams, a null message object or missing params here just falls
            // back to defaultValue instead of throwing.
            var messageObj = MessageSerializer.ToJObject(message);
            var licenseParams = messageObj?["params"] as JObject;

            // grace_period is optional and parsed with the current culture, e.g. "120" gives 120
            // seconds, while a missing key or text such as "soon" keeps defaultValue.
            if (licenseParams != null && licenseParams.ContainsKey("grace_period")
                                      && double.TryParse(licenseParams["grace_period"]?.ToString(), out double gracePeriod))
            {
                return TimeSpan.FromSeconds(gracePeriod);
            }

            return defaultValue;
        }

        private void OnLicenseChanged(Message message)
        {
            try
            {
                // If type extraction throws, neither cached field changes and no event is raised.
                _licenseType = ExtractLicenseType(message);
                // Passing the current value as the default keeps the previous grace period when a
                // notification omits it.
                _gracePeriod = ExtractGracePeriod(message, _gracePeriod);

                LicenseChanged?.Invoke(this, new VpnLicenseEventArgs
                {
                    LicenseType = _licenseType, GracePeriod = _gracePeriod.TotalSeconds
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting license info from message : {Message}", message);
            }
        }

        private void OnLatencyProbingComplete(Message message)
        {
            try
            {
                // Params whose shape does not fit LatencyData make ToObject throw; the error is
                // logged and no event is raised.
                var latencyData = GetMessageParams(message).ToObject<LatencyData>();
                LatencyChanged?.Invoke(this,
                    new VpnLatencyEventArgs
                    {
                        LatencyData = latencyData
                    });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting latency data from message : {Message}", message);
            }
        }

        private void OnIpRefreshed(Message message)
        {
            try
            {
                var ipData = GetMessageParams(message).ToObject<IpData>();
                IpRefreshed?.Invoke(this,
                    new VpnIpEventArgs
                    {
                        IpData = ipData
                    });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting IP data from message : {Message}", message);
            }
        }

        private void OnUiSettingsChanged(Message message)
        {
            try
            {
                JToken args = GetMessageParams(message);
                // Unlike RefreshSelectedRegion, a missing selectedRegion here is treated as an
                // error and logged, and the cached region is kept.
                JToken selectedRegion = args["selectedRegion"] ?? throw new InvalidOperationException("Selected region is null");
                _lastConnectedRegion = selectedRegion.ToString();

                SelectedRegionChanged?.Invoke(this,
                    new VpnSelectedRegionEventArgs
                    {
                        Id = _lastConnectedRegion
                    });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting UI settings from message : {Message}", message);
            }
        }

        private void OnDisconnectTimerChanged(Message message)
        {
            try
            {
                JToken args = GetMessageParams(message);

                DisconnectTimerChanged?.Invoke(this,
                    new VpnDisconnectTimerEventArgs
                    {
                        DisconnectTimer = args.ToObject<Countdown>(),
                    });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting countdown timer data from message : {Message}", message);
            }
        }

        private void OnTrafficChanged(Message message)
        {
            try
            {
                JToken args = GetMessageParams(message);
                // Traffic notifications carry the same TrafficData shape that RefreshTraffic reads
                // from its reply.
                TrafficChanged?.Invoke(this,
                    new VpnTrafficEventArgs
                    {
                        TrafficData = args.ToObject<TrafficData>()
                    });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, @"Error on getting traffic data from message : {Message}", message);
            }
        }

        private VpnConnectionStatus ConvertToConnectionStatus(string state)
        {
            // Matching ignores case, e.g. "Disconnecting" gives Disconnecting; any other text,
            // empty included, gives Invalid.
            switch (state.ToLower())
            {
                case "connected":
                    return VpnConnectionStatus.Connected;
                case "connecting":
                    return VpnConnectionStatus.Connecting;
                case "disconnected":
                    return VpnConnectionStatus.Disconnected;
                case "disconnecting":
                    return VpnConnectionStatus.Disconnecting;
                default:
                    return VpnConnectionStatus.Invalid;
            }
        }

        private VpnLicenseType ConvertToLicenseType(string state)
        {
            // Matching ignores case, e.g. "PAID" gives PaidLicence; anything else gives Invalid.
            switch (state.ToLower())
            {
                case "paid":
                    return VpnLicenseType.PaidLicence;
                case "free":
                    return VpnLicenseType.FreeLicense;
                default:
                    return VpnLicenseType.Invalid;
            }
        }

        private void StopRunningServiceControlTask()
        {
            // Cancel comes before Wait so a running restart can end early; Wait then blocks the
            // caller until the task ends.
            _serviceControlCts?.Cancel();

            try
            {
                // Wait rethrows a cancelled or faulted task as an exception; it is logged as a
                // warning so the caller can go on with a new restart or disposal.
                _serviceControlTask?.Wait();
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "The service control task was either canceled or failed.");
            }
        }

        /// <summary>
        /// Shared by the notification handlers: it returns the params token and throws when
        /// ToJObject gives null or params is absent, so each handler's catch logs the bad message.
        /// </summary>
        private static JToken GetMessageParams(Message message)
        {
            var jsonRpcMessage = MessageSerializer.ToJObject(message);
            JToken args = jsonRpcMessage?["params"];

            if (args == null)
            {
                throw new InvalidOperationException("Message and/or params are null");
            }

            return args;
        }
    }
}
