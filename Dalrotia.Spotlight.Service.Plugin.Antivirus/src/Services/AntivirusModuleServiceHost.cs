/*
 * Exposes antivirus protection-module control to clients over the host communication service.
 * Clients can read and change each module's on/off status, check whether a change needs a
 * password, verify that password, and query module availability. SetStatus answers at once and
 * does the work on a thread-pool task; the real outcome goes out later as telemetry and as
 * ModuleStatusChanged events. Those events are raised when the status source reports a change,
 * when the license changes, when a set attempt fails, or when a 30-second fallback timer expires
 * after a set request. IsSetStatusProtected stores public key parts that IsPasswordCorrect later
 * uses to encrypt the password it checks.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services 
{
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Communication.Host;
    using Dalrotia.Spotlight.Common.Communication.Interface;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Management;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Timer;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
    using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
    using Dalrotia.Spotlight.Service.Licensing;
    using DryIocAttributes;
    using Serilog;
    using System;
    using System.Net;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading.Tasks;

    using TelemetryArguments = Dalrotia.Spotlight.Common.Interface.Arguments;

    [ExportEx(typeof(IAntivirusModuleServiceHost))]
    [ExportEx(typeof(IManagedService))]
    [ExportEx(typeof(ISessionChangedHandler))]
    public class AntivirusModuleServiceHost : HostBaseService, IAntivirusModuleServiceHost, IStartStoppable, ISessionChangedHandler, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusModuleServiceHost>(Component.Service);
        private readonly IAntivirusConfiguration _antivirusConfiguration;
        private readonly IProtectionModulesStatus _protectionModulesStatus;
        /// <summary>
        /// Resolved only the first time SolveProblem handles Guard, MailGuard or WebGuard.
        /// </summary>
        private readonly Lazy<IProblemSolver> _problemSolver;
        private readonly IAntivirusModuleEnableTimer _enableTimer;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ITelemetryServiceHost _telemetryService;
        /// <summary>
        /// Mutable key shared between IsSetStatusProtected, which overwrites it, and
        /// IsPasswordCorrect, which fills it only when a part is missing.
        /// </summary>
        private readonly AntivirusPublicKey _publicKey = new AntivirusPublicKey();
        private readonly ITaskRunner _taskRunner;
        private readonly IProtectionModulesAvailability _protectionModulesAvailability;
        /// <summary>
        /// Started after each status change sent through the module status source and stopped when
        /// that source reports a change, so clients still get ModuleStatusChanged if no change
        /// event arrives.
        /// </summary>
        private readonly IOneShotTimer _statusChangedEventFallbackTimer;
        /// <summary>
        /// Guards Start, Stop and Dispose of the fallback timer, which are called from thread-pool
        /// tasks, status callbacks and the timer's own Elapsed handler.
        /// </summary>
        private readonly object _statusChangedEventFallbackTimerLock = new object();
        protected override Type ClientServiceType
        {
            get
            {
                return typeof(IAntivirusModuleServiceClient);
            }
        }
        /// <summary>
        /// How long the fallback timer waits after a set request before forcing
        /// ModuleStatusChanged.
        /// </summary>
        private static readonly TimeSpan StatusChangingTimeout = TimeSpan.FromSeconds(30);

        public AntivirusModuleServiceHost(
            IHostCommunicationService communicationService,
            ILicenseProvider licenseProvider,
            IAntivirusConfiguration antivirusConfiguration,
            IProtectionModulesStatus protectionModulesStatus,
            IAntivirusModuleEnableTimer enableTimer,
            Lazy<IProblemSolver> problemSolver,
            IEndpointProtectionInfo endpointProtectionInfo,
            ITelemetryServiceHost telemetryService,
            ITaskRunner taskRunner,
            IProtectionModulesAvailability protectionModulesAvailability,
            IOneShotTimer statusChangedEventFallbackTimer) : base(communicationService)
        {
            // Event subscriptions are made here, so events can reach this host as soon as it is
            // constructed.
            licenseProvider.LicenseChanged += OnLicenseChanged;
            _protectionModulesStatus = protectionModulesStatus;
            _protectionModulesStatus.StatusChanged += OnProtectionModuleStatusChanged;
            _antivirusConfiguration = antivirusConfiguration;
            _problemSolver = problemSolver;
            _endpointProtectionInfo = endpointProtectionInfo;
            _telemetryService = telemetryService;
            _enableTimer = enableTimer;
            // The enable timer reads and changes module status through the same GetStatus and
            // SetStatus paths that clients use.
            _enableTimer.GetStatus += (sender, args) => GetStatus(args);
            _enableTimer.SetStatus += (sender, args) => SetStatus(args);
            _taskRunner = taskRunner;
            _protectionModulesAvailability = protectionModulesAvailability;
            _protectionModulesAvailability.Updated += OnProtectionModuleAvailabilityChanged;
            _statusChangedEventFallbackTimer = statusChangedEventFallbackTimer;
            _statusChangedEventFallbackTimer.Elapsed += (sender, args) => HandleFallbackTimerElapsed();
        }

        public event EventHandler<EventArgs> ModuleStatusChanged;

        public event EventHandler<EventArgs> ModuleAvailabilityChanged;

        public GetStatusResponse GetStatus(GetStatusArgs args)
        {
            // Uses the first status entry whose module matches; if none matches, the response is
            // Error with status Unknown.
            var optionalModule = _protectionModulesStatus.GetStatus().FirstOrNone(m => m.Module == args.Module);

            return optionalModule.Match(
                module => new GetStatusResponse
                {
                    Response = EResponse.Success,
                    Status = module.Status
                },
                () => new GetStatusResponse
                {
                    Response = EResponse.Error,
                    Status = AntivirusModuleStatus.Unknown
                });
        }
        /// <summary>
        /// Always returns Success before the change is applied, so the response says nothing about
        /// the outcome; failures surface only through telemetry and ModuleStatusChanged.
        /// </summary>
        public DefaultResponse SetStatus(SetStatusArgs args)
        {
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                // Only Guard is tracked by the enable timer: disabling registers it with
                // TurnOffDuration and enabling removes it. Other modules and other status values
                // skip this step.
                switch (args.Status)
                {
                    case AntivirusModuleStatus.Enabled:
                        if (args.Module == AntivirusModule.Guard)
                        {
                            _enableTimer.Remove(args.Module);
                        }
                        break;
                    case AntivirusModuleStatus.Disabled:
                        if (args.Module == AntivirusModule.Guard)
                        {
                            _enableTimer.Add(args.Module, args.TurnOffDuration);
                        }
                        break;
                }

                // The ransomware module goes through the status source only when the protection
                // SDK is installed. Otherwise a GUARD/OnRansomwareDetections entry is written as
                // "1" or "0", the result arrives through the HTTP status callback, and no fallback
                // timer is started.
                if (args.Module == AntivirusModule.RansomwarePreventionHost) 
                {
                    if (_endpointProtectionInfo.IsProtectionSdkInstalled)
                    {
                        var result = await _protectionModulesStatus.SetStatus(args.Module, args.Status);
                        HandleSetStatusResponse(result, args);
                        // The timer starts only after the result is handled, so a change event
                        // that arrives before this point is followed by a fallback event 30
                        // seconds later.
                        lock (_statusChangedEventFallbackTimerLock)
                        {
                            _statusChangedEventFallbackTimer.Start(StatusChangingTimeout);
                        }
                    }
                    else
                    {
                        _antivirusConfiguration.SetConfigurationFileEntry("GUARD", "OnRansomwareDetections", args.Status == AntivirusModuleStatus.Enabled ? "1" : "0", SetStateResponseHandler(args));

                    }
                }
                else
                {
                    var result = await _protectionModulesStatus.SetStatus(args.Module, args.Status);
                    HandleSetStatusResponse(result, args);
                    lock (_statusChangedEventFallbackTimerLock)
                    {
                        _statusChangedEventFallbackTimer.Start(StatusChangingTimeout);
                    }
                }
            });

            return new DefaultResponse
            {
                Response = EResponse.Success
            };

        }

        /// <summary>
        /// With the SDK installed, a status change never needs a password. Otherwise, turning a
        /// module on never needs one, and any other status needs one when the module's protection
        /// entry says so.
        /// </summary>
        public IsSetStatusProtectedResponse IsSetStatusProtected(SetStatusArgs args)
        {
            if (_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return new IsSetStatusProtectedResponse
                {
                    Response = EResponse.Success,
                    Password = false
                };
            }

            var passwordProtection = _antivirusConfiguration.GetPasswordProtection(ModuleToPwdProtected(args.Module));

            // Keeps the key from this protection entry for a later IsPasswordCorrect call; if the
            // entry or its key is absent, both parts become null.
            _publicKey.Exponent = passwordProtection?.PublicKey?.Exponent;
            _publicKey.Module = passwordProtection?.PublicKey?.Module;

            return new IsSetStatusProtectedResponse
            {
                Response = EResponse.Success,
                Password = args.Status != AntivirusModuleStatus.Enabled && passwordProtection.IsPwdProtected
            };
        }

        public IsPasswordCorrectResponse IsPasswordCorrect(IsPasswordCorrectArgs args)
        {
            // With the SDK installed, every password is reported as correct.
            if (_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return new IsPasswordCorrectResponse
                {
                    Response = EResponse.Success,
                    Correct = true
                };
            }

            // Fetches the key from configuration if either part is missing; if that fetch returns
            // null, the existing parts are kept.
            if (_publicKey.Exponent == null || _publicKey.Module == null)
            {
                _logger.Verbose("No public key for password verification - requesting key");

                var key = _antivirusConfiguration.GetPublicKey();
                _publicKey.Exponent = key != null ? key.Exponent : _publicKey.Exponent;
                _publicKey.Module = key != null ? key.Module : _publicKey.Module;
            }

            // The incoming password is Base64-encoded UTF-8 text and is decoded in place on args,
            // e.g. "YWJj" becomes "abc", before being encrypted with the key and checked by
            // configuration.
            args.Password = Encoding.UTF8.GetString(Convert.FromBase64String(args.Password));

            return new IsPasswordCorrectResponse
            {
                Response = EResponse.Success,
                Correct = _antivirusConfiguration.GetPasswordVerification(AntivirusPassword.Encrypt(args.Password, _publicKey))
            };
        }

        public IsModuleAvailableResponse IsModuleAvailable(IsModuleAvailableArgs args)
        {
            return new IsModuleAvailableResponse
            {
                Response = EResponse.Success,
                IsModuleAvailable = _protectionModulesAvailability.IsAvailable(args.Module)
            };
        }

        public void Start()
        {
            _enableTimer.Start();
        }

        public void Stop()
        {
            _enableTimer.Stop();
        }

        public double Priority => 40;

        /// <summary>
        /// Only logoff and remote or console disconnect notify the enable timer; logon, lock and
        /// other reasons are ignored.
        /// </summary>
        public void HandleSessionChange(SessionChangeReason reason, uint sessionId)
        {
            if (reason == SessionChangeReason.SessionLogoff ||
                reason == SessionChangeReason.RemoteDisconnect ||
                reason == SessionChangeReason.ConsoleDisconnect)
            {
                _enableTimer.SessionChanged();
            }
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the fallback timer is released, under its lock so disposal cannot interleave with a
        /// Start or Stop from another thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            lock (_statusChangedEventFallbackTimerLock)
            {
                _statusChangedEventFallbackTimer?.Dispose();
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs on a separate task: refreshes module status, reads it again and discards the
        /// result, then notifies clients.
        /// </summary>
        private void OnLicenseChanged(object sender, EventArgs e)
        {
            _logger.Verbose("License changed, updating status");
            Task.Run(() =>
            {
                _protectionModulesStatus.Refresh();
                _protectionModulesStatus.GetStatus();
                SendEventWithArgs(nameof(ModuleStatusChanged), EventArgs.Empty);
            });
        }

        /// <summary>
        /// A real status change stops the fallback timer, so that request does not produce a second
        /// event when the timer runs out.
        /// </summary>
        private void OnProtectionModuleStatusChanged(object sender, EventArgs e)
        {
            _logger.Verbose("Status changed, stopping fallback timer");
            lock (_statusChangedEventFallbackTimerLock)
            {
                _statusChangedEventFallbackTimer.Stop();
            }

            SendEventWithArgs(nameof(ModuleStatusChanged), EventArgs.Empty);
        }

        /// <summary>
        /// Reached when no status change was reported within StatusChangingTimeout of a set
        /// request; clients are notified anyway.
        /// </summary>
        private void HandleFallbackTimerElapsed()
        {
            _logger.Verbose("Fallback timer elapsed");
            lock (_statusChangedEventFallbackTimerLock)
            {
                _statusChangedEventFallbackTimer.Stop();
            }
            SendEventWithArgs(nameof(ModuleStatusChanged), EventArgs.Empty);
        }

        private void OnProtectionModuleAvailabilityChanged(object sender, EventArgs e)
        {
            _logger.Verbose("Modules availability changed");
            SendEventWithArgs(nameof(ModuleAvailabilityChanged), EventArgs.Empty);
        }

        #endregion

        #region Helper

        /// <summary>
        /// Enabling with SuccessProblemsSolved hands the module to the problem solver instead of
        /// sending telemetry. Any result other than plain Success, including SuccessProblemsSolved,
        /// also forces ModuleStatusChanged.
        /// </summary>
        private void HandleSetStatusResponse(AntivirusModuleResult result, SetStatusArgs args)
        {

            if (args.Status == AntivirusModuleStatus.Enabled && result == AntivirusModuleResult.SuccessProblemsSolved)
            {
                SolveProblem(args);
            }
            else
            {
                SendProtectionModulesEvent(
                    args.Source,
                    args.Module,
                    args.Status,
                    result,
                    args.TurnOffDuration);
            }

            if (result == AntivirusModuleResult.Success)
            {
                return;
            }

            _logger.Information("SetStatus was not successful, forcing module status changed");
            SendEventWithArgs(nameof(ModuleStatusChanged), EventArgs.Empty);
        }

        /// <summary>
        /// Builds the callback for the configuration-file path using the same rules, keyed on the
        /// HTTP code. NotFound while enabling goes to the problem solver, OK counts as Success and
        /// every other code as Error. For example, disabling that returns 404 sends error telemetry
        /// and forces ModuleStatusChanged.
        /// </summary>
        private Action<HttpStatusCode> SetStateResponseHandler(SetStatusArgs args)
        {
            return (statusCode) =>
            {
                if (args.Status == AntivirusModuleStatus.Enabled && statusCode == HttpStatusCode.NotFound)
                {
                    SolveProblem(args);
                }
                else
                {
                    SendProtectionModulesEvent(
                    args.Source,
                    args.Module,
                    args.Status,
                    statusCode.Equals(HttpStatusCode.OK) ? AntivirusModuleResult.Success : AntivirusModuleResult.Error,
                    args.TurnOffDuration);
                }

                if (statusCode == HttpStatusCode.OK)
                {
                    return;
                }

                _logger.Information("SetStatus was not successful, forcing module status changed");
                SendEventWithArgs(nameof(ModuleStatusChanged), EventArgs.Empty);
            };
        }

        /// <summary>
        /// Only Guard, MailGuard and WebGuard map to a turned-off problem. For any other module,
        /// including RansomwarePreventionHost, this does nothing, and HandleSetStatusResponse or
        /// SetStateResponseHandler also sends no telemetry for that request.
        /// </summary>
        private void SolveProblem(SetStatusArgs args)
        {
            switch (args.Module)
            {
                case AntivirusModule.Guard:


                    _problemSolver.Value.SolveProblems(AntivirusOverallStatus.AntivirusGuardIsTurnedOff, null);
                    break;

                case AntivirusModule.MailGuard:

                    _problemSolver.Value.SolveProblems(AntivirusOverallStatus.MailGuardIsTurnedOff, null);
                    break;

                case AntivirusModule.WebGuard:

                    _problemSolver.Value.SolveProblems(AntivirusOverallStatus.WebGuardIsTurnedOff, null);
                    break;
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// Ransomware maps to OpenConfig, and any module not listed falls back to SnoozeGuard.
        /// </summary>
        private AntivirusPwdProtected ModuleToPwdProtected(AntivirusModule module)
        {
            switch (module)
            {
                case AntivirusModule.Guard:
                    return AntivirusPwdProtected.SnoozeGuard;

                case AntivirusModule.MailGuard:
                    return AntivirusPwdProtected.SnoozeMailGuard;

                case AntivirusModule.WebGuard:
                    return AntivirusPwdProtected.SnoozeWebGuard;

                case AntivirusModule.RansomwarePreventionHost:
                    return AntivirusPwdProtected.OpenConfig;

                default:
                    return AntivirusPwdProtected.SnoozeGuard;
            }
        }

        /// <summary>
        /// Value is "on" only for Enabled, and Result is "success" only for exact Success, so
        /// SuccessProblemsSolved is reported as error. Timeframe is filled from the snooze duration
        /// only for Disabled and is empty otherwise.
        /// </summary>
        private void SendProtectionModulesEvent(AntivirusActionSource source, AntivirusModule module,
            AntivirusModuleStatus status, AntivirusModuleResult result, TimeSpan duration)
        {
            _telemetryService.ProtectionModules(new TelemetryArguments.TelemetryProtectionModulesArgs
            {
                Source = GetProtectionModuleSourceTelemetryValue(source),
                Module = module.ToTelemetryModuleType(),
                Value = status == AntivirusModuleStatus.Enabled ? TelemetryArguments.ProtectionModuleValue.on : TelemetryArguments.ProtectionModuleValue.off,
                Result = result == AntivirusModuleResult.Success ? TelemetryArguments.ProtectionModuleStateChangeResult.success : TelemetryArguments.ProtectionModuleStateChangeResult.error,
                Timeframe = status == AntivirusModuleStatus.Disabled ? SnoozeDurationConverter.ToTelemetryValue(duration) : string.Empty
            });
        }

        /// <summary>
        /// Both tray sources report systray, both Spotlight settings pages report tile, the retry
        /// dialog reports ipm, and any other source reports unknown.
        /// </summary>
        private TelemetryArguments.ProtectionModuleSource GetProtectionModuleSourceTelemetryValue(AntivirusActionSource source)
        {
            switch (source)
            {
                case AntivirusActionSource.ClientApiSystemTray:
                    return TelemetryArguments.ProtectionModuleSource.systray;
                case AntivirusActionSource.SystemTrayApp:
                    return TelemetryArguments.ProtectionModuleSource.systray;
                case AntivirusActionSource.SpotlightAppGeneralSettings:
                    return TelemetryArguments.ProtectionModuleSource.tile;
                case AntivirusActionSource.SpotlightAppAntivirusSettings:
                    return TelemetryArguments.ProtectionModuleSource.tile;
                case AntivirusActionSource.ScanInterruptionRetryDialog:
                    return TelemetryArguments.ProtectionModuleSource.ipm;
                default:
                    return TelemetryArguments.ProtectionModuleSource.unknown;
            }
        }
        #endregion
    }
}
