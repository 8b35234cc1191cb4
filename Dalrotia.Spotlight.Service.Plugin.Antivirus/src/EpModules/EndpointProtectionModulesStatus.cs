/*
 * Reports the state of real-time file protection (Guard), web protection (WebGuard) and a
 * Ransomware status derived from Guard, and passes events from the two protection APIs on as its
 * own events and telemetry records. Status reads query the APIs only when the clock has passed a
 * deferral time; otherwise the last cached values are returned. When the updater says it is
 * updating, the deferral moves 20 seconds ahead and a backoff timer starts; when it elapses,
 * StatusChanged is raised so consumers read again. A successful SetStatus clears the deferral, and
 * SDK reconnects also raise StatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules
{
    /// <summary>
    /// Holds cached per-module statuses and a fetch-deferral time shared by the status getters, the
    /// updater handler and SetStatus; all API and event subscriptions are made in the constructor.
    /// </summary>
    internal class EndpointProtectionModulesStatus : IProtectionModulesStatus
    {
        public event EventHandler StatusChanged;

        public event EventHandler<DetectionItem> MalwareDetected;

        public event EventHandler RebootNeeded;

        public event EventHandler RescueMediumNeeded;

        public event EventHandler<BehaviorBasedDetectionItem> MalwareBehaviorDetected;

        public event EventHandler<string> DeniedDomainBlocked;

        public event EventHandler<MaliciousFileDownload> MaliciousFileDownloadBlocked;

        public event EventHandler<MaliciousWebAccess> MaliciousWebAccessBlocked;

        public event EventHandler<InvalidCertificate> InvalidCertificate;

        public EndpointProtectionModulesStatus(
            IRealTimeProtectionApi realTimeProtectionApi,
            INetProtectionApi netProtectionApi,
            IProtectionModulesAvailability protectionModulesAvailability,
            IAntivirusUpdater antivirusUpdater,
            IClock clock,
            IGlobalSettings settings,
            IEventTracker eventTracker,
            ISettingsServiceHost settingsHost,
            IPeriodicTimer statusBackoffTimer,
            IEpSdkApi epSdkApi)
        {
            this._realTimeProtectionApi = realTimeProtectionApi;

            // Must follow the field assignment above, since the subscription method reads
            // _realTimeProtectionApi; swapping the two lines would dereference a null field.
            this.SubscribeForRtpEvents();

            this._netProtectionApi = netProtectionApi;

            // Same ordering rule as for the RTP subscription: the net protection field has to be
            // set first.
            this.SubscribeForNetProtectionEvents();

            this._protectionModulesAvailability = protectionModulesAvailability;

            this._statusBackoffTimer = statusBackoffTimer;
            // The timer is only started by OnAntivirusUpdaterStatusChanged; this handler turns its
            // first elapse into a StatusChanged notification.
            this._statusBackoffTimer.Elapsed += this.OnStatusBackoffTimerElapsed;

            this._antivirusUpdater = antivirusUpdater;
            this._antivirusUpdater.StatusChanged += this.OnAntivirusUpdaterStatusChanged;

            this._clock = clock;

            this._settings = settings;

            this._eventTracker = eventTracker;
            this._settingsHost = settingsHost;

            // The SDK API is not stored; it is used only so that a (re)connection prompts
            // consumers to re-read status.
            epSdkApi.Connected +=this.OnConnected;
        }

        public Maybe<AntivirusOverallStatus> GetOverallStatus()
        {
            // Ransomware is left out because it mirrors Guard and would count the same problem
            // twice. NetProtection and Bitpicker are fixed at NotAvailable, so only Guard and
            // WebGuard can land in this list.
            IList<ProtectionModule> mountedNonEnabledModules = this.GetStatus()
                .Where(module => module.Module != AntivirusModule.Ransomware &&
                                 NotEnabledModuleStates.Contains(module.Status))
                .ToList();

            // Example: Guard Disabled and WebGuard NotEnabled gives two entries, so the result is
            // Comprehensive regardless of which modules they are.
            if (mountedNonEnabledModules.Count > 1)
            {
                return AntivirusOverallStatus.Comprehensive;
            }

            // Zero entries give None; exactly one is mapped by module and status, e.g. Guard
            // Disabled gives GuardOff.
            Maybe<ProtectionModule> protectionModule = mountedNonEnabledModules.FirstOrNone();

            return protectionModule.Match(
                this.ModuleStatusToOverallStatus,
                () => AntivirusOverallStatus.None);
        }

        public List<ProtectionModule> GetStatus()
        {
            // The deferral check is made for each module; when allowed, Guard is queried twice,
            // once directly and once inside GetRansomwareStatus, and both calls refresh
            // _lastGuardStatus.
            return new List<ProtectionModule>
            {
                new ProtectionModule(
                    AntivirusModule.Guard, this.IsStatusFetchAllowed() ? this.GetGuardStatus() : this._lastGuardStatus),
                new ProtectionModule(AntivirusModule.NetProtection, AntivirusModuleStatus.NotAvailable),
                new ProtectionModule(
                    AntivirusModule.WebGuard, this.IsStatusFetchAllowed() ? this.GetWebGuardStatus() : this._lastWebGuardStatus),
                new ProtectionModule(
                    AntivirusModule.Ransomware, this.IsStatusFetchAllowed() ? this.GetRansomwareStatus() : this._lastRansomwareStatus),
                new ProtectionModule(AntivirusModule.Bitpicker, AntivirusModuleStatus.NotAvailable)
            };
        }

        public Task<AntivirusModuleResult> SetStatus(AntivirusModule module, AntivirusModuleStatus status)
        {
            // Only Guard and WebGuard can be switched; any other module gets NotSupported without
            // touching an API.
            var result = module switch
            {
                AntivirusModule.Guard => this.SetGuardStatus(status),
                AntivirusModule.WebGuard => this.SetWebGuardStatus(status),
                _ => AntivirusModuleResult.NotSupported
            };

            if (result == AntivirusModuleResult.Success)
            {
                // Clearing the deferral makes the next GetStatus query live values, so callers see
                // the change even while an update backoff is in effect.
                this.CancelDeferredStatusFetch();
            }

            // The work is synchronous; the task is already completed when returned.
            return Task.FromResult(result);
        }

        public void ReactOnBehaviorDetection(string detectionId, DetectionAction action)
        {
            this._logger.Information(
                "Setting action for behavior detection. Id: {Id}. Action: {Action}",
                detectionId,
                action);

            ActionOnDetection epSdkActionOnDetection = this.ConvertToActionOnDetection(action);

            // Exclusion is not sent to the RTP API: the detection id is written through the
            // settings host under the AllowedProcesses provider, and other actions go to the API,
            // where a failure is only logged.
            if (epSdkActionOnDetection == ActionOnDetection.Exclude)
            {
                this._settingsHost.SetSetting(new SetNonTrackableSettingArgs<string>
                {
                    SettingsProviderKey = "AllowedProcesses",
                    Name = "AddBehaviorBasedDetectionExclusion",
                    Value = detectionId
                });
            }
            else
            {
                this._realTimeProtectionApi
                    .SetActionForBehaviorDetection(detectionId, epSdkActionOnDetection)
                    .MatchError(
                        error =>
                            error.Log(
                                this._logger,
                                "Setting action for behavior detection failed."));
            }
        }

        public void Refresh()
        {
        }

        private void SubscribeForRtpEvents()
        {
            this._realTimeProtectionApi.MalwareDetected += this.OnMalwareDetected;
            this._realTimeProtectionApi.RemediationFinished += this.OnRemediationFinished;
            this._realTimeProtectionApi.BehaviorDetection += this.OnBehaviorDetection;
            this._realTimeProtectionApi.StatusChanged += this.OnStatusChanged;
        }

        private void SubscribeForNetProtectionEvents()
        {
            this._netProtectionApi.StatusChanged += this.OnStatusChanged;
            this._netProtectionApi.DomainBlacklisted += this.OnDeniedDomainBlocked;
            this._netProtectionApi.FileDetected += this.OnMaliciousFileDownloadBlocked;
            this._netProtectionApi.WebContentCategoryMatch += this.OnMaliciousWebAccessBlocked;
            this._netProtectionApi.InvalidCertificate += this.OnInvalidCertificate;
        }

        /// <summary>
        /// Block maps to Quarantine and ExcludeApplication to Exclude; KillProcess, ResumeProcess
        /// and any unrecognised value all map to Ask, the last one also logging an error.
        /// </summary>
        private ActionOnDetection ConvertToActionOnDetection(DetectionAction action)
        {
            switch (action)
            {
                case DetectionAction.Block:
                    return ActionOnDetection.Quarantine;
                case DetectionAction.ExcludeApplication:
                    return ActionOnDetection.Exclude;
                case DetectionAction.KillProcess:
                case DetectionAction.ResumeProcess:
                    return ActionOnDetection.Ask;
                default:
                    this._logger.Error("Unknown DetectionAction: {DetectionAction}", action);
                    return ActionOnDetection.Ask;
            }
        }

        private AntivirusModuleResult SetGuardStatus(AntivirusModuleStatus status)
        {
            // Starts as Success and is flipped to Failure only by the error callback, which
            // captures this local.
            var result = AntivirusModuleResult.Success;

            // Any status other than Enabled, such as Disabled or NotEnabled, stops protection.
            if (status == AntivirusModuleStatus.Enabled)
            {
                this._realTimeProtectionApi
                    .StartProtection()
                    .MatchError(
                        error =>
                        {
                            error.Log(this._logger, "Failed to start Guard protection.");
                            result = AntivirusModuleResult.Failure;
                        });
            }
            else
            {
                this._realTimeProtectionApi
                    .StopProtection()
                    .MatchError(
                        error =>
                        {
                            error.Log(this._logger, "Failed to stop Guard protection.");
                            result = AntivirusModuleResult.Failure;
                        });
            }

            return result;
        }

        private AntivirusModuleStatus GetGuardStatus()
        {
            // On error the cached value is kept, so a failed read returns the previous status;
            // before any successful read that is Undetermined.
            this._realTimeProtectionApi
                .IsActive()
                .Match(
                    status =>
                    {
                        this._lastGuardStatus = status ? AntivirusModuleStatus.Enabled : AntivirusModuleStatus.Disabled;
                    },
                    error =>
                    {
                        error.Log(this._logger, "Failed to get Guard status.");
                    });

            this._logger.Debug("Guard protection status : {Status}", this._lastGuardStatus);

            return this._lastGuardStatus;
        }

        private AntivirusModuleStatus GetRansomwareStatus()
        {
            // If available, Ransomware follows Guard: Guard Enabled gives Enabled, while Disabled
            // or Undetermined gives NotEnabled.
            if (this._protectionModulesAvailability.IsAvailable(AntivirusModule.Ransomware))
            {
                this._lastRansomwareStatus = this.GetGuardStatus() == AntivirusModuleStatus.Enabled
                    ? AntivirusModuleStatus.Enabled
                    : AntivirusModuleStatus.NotEnabled;
            }
            else
            {
                this._lastRansomwareStatus = AntivirusModuleStatus.NotAvailable;
            }

            this._logger.Debug("Ransomware protection status : {Status}", this._lastRansomwareStatus);

            return this._lastRansomwareStatus;
        }

        private AntivirusModuleResult SetWebGuardStatus(AntivirusModuleStatus status)
        {
            var result = AntivirusModuleResult.Success;

            if (status == AntivirusModuleStatus.Enabled)
            {
                this._netProtectionApi
                    .StartProtection()
                    .MatchError(
                        error =>
                        {
                            error.Log(this._logger, "Failed to start WebGuard protection.");
                            result = AntivirusModuleResult.Failure;
                        });
            }
            else
            {
                this._netProtectionApi
                    .StopProtection()
                    .MatchError(
                        error =>
                        {
                            error.Log(this._logger, "Failed to stop WebGuard protection.");
                            result = AntivirusModuleResult.Failure;
                        });
            }

            // The last requested web protection state is persisted as a boolean only when the
            // start or stop call succeeded.
            if (result == AntivirusModuleResult.Success)
            {
                this._settings.Write(SettingsSections.Antivirus, "LastWebProtectionStatus", status == AntivirusModuleStatus.Enabled);
            }

            return result;
        }

        private AntivirusModuleStatus GetWebGuardStatus()
        {
            // Availability is consulted only after a successful read; a failed read sets
            // Undetermined instead of keeping the cache, unlike the Guard getter.
            this._netProtectionApi
                .IsActive()
                .Match(
                    isActive =>
                    {
                        // Example: available and active gives Enabled, available and inactive
                        // gives NotEnabled, unavailable gives NotAvailable whatever isActive is.
                        this._lastWebGuardStatus = this._protectionModulesAvailability.IsAvailable(AntivirusModule.WebGuard)
                            ? isActive
                                ? AntivirusModuleStatus.Enabled
                                : AntivirusModuleStatus.NotEnabled
                            : AntivirusModuleStatus.NotAvailable;
                    },
                    error =>
                    {
                        this._lastWebGuardStatus = AntivirusModuleStatus.Undetermined;
                        error.Log(this._logger, "Failed to get WebGuard status.");
                    });

            this._logger.Debug("WebGuard protection status : {Status}", this._lastWebGuardStatus);

            return this._lastWebGuardStatus;
        }

        private AntivirusOverallStatus ModuleStatusToOverallStatus(ProtectionModule protectionModule)
        {
            // Disabled Guard gives GuardOff and NotEnabled WebGuard gives WebGuardOff; any other
            // combination, such as Error, falls back to OneModuleOff.
            return protectionModule.Status switch
            {
                AntivirusModuleStatus.Disabled => protectionModule.Module == AntivirusModule.Guard
                ? AntivirusOverallStatus.GuardOff
                : AntivirusOverallStatus.OneModuleOff,
                AntivirusModuleStatus.NotEnabled => protectionModule.Module == AntivirusModule.WebGuard
                ? AntivirusOverallStatus.WebGuardOff
                : AntivirusOverallStatus.OneModuleOff,
                _ => AntivirusOverallStatus.OneModuleOff,
            };
        }

        /// <summary>
        /// Both RTP and net protection status changes land here; the ProtectionStatus payload is
        /// dropped and consumers are expected to call GetStatus.
        /// </summary>
        private void OnStatusChanged(object sender, ProtectionStatus e)
        {
            this.StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeniedDomainBlocked(object sender, InfoOnDomainBlacklisted e)
        {
            // The event carries only the domain string, and telemetry records the same domain.
            this.DeniedDomainBlocked?.Invoke(this, e.Domain);

            this._eventTracker.AvDetection(new AvDetectionArgs { DetectionType = DetectionType.DeniedDomainBlocked, Domain = e.Domain });
        }

        private void OnMalwareDetected(object sender, RtpScanItem e)
        {
            this.MalwareDetected?.Invoke(
                this,
                new DetectionItem
                {
                    DetectionStatus = DetectionStatus.Active,
                    Malware = e.MalwareName,
                    Name = PathUtils.IsDevicePath(e.FilePath)
                        ? PathUtils.DevicePathToDosPath(e.FilePath)
                        : e.FilePath
                });

            this._eventTracker.AvDetection(new AvDetectionArgs { DetectionType = DetectionType.RtpFileDetection, ThreatName = e.MalwareName });
        }

        /// <summary>
        /// The two flags are checked independently, so one remediation can raise both RebootNeeded
        /// and RescueMediumNeeded.
        /// </summary>
        private void OnRemediationFinished(object sender, RemediationItem e)
        {
            if (e.RebootNeeded)
            {
                this.RebootNeeded?.Invoke(this, EventArgs.Empty);
            }

            if (e.RescueMediumNeeded)
            {
                this.RescueMediumNeeded?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnBehaviorDetection(object sender, BehaviorDetection e)
        {
            this.MalwareBehaviorDetected?.Invoke(
                this,
                new BehaviorBasedDetectionItem
                {
                    Id = e.Id,
                    Malware = e.MalwareName,
                    File = e.FilePath,
                    Parent = e.ParentProcessPath,
                    Trigger = e.TriggerInfo
                });

            // TriggerInfo reaches only the raised event; the telemetry record gets an empty
            // trigger.
            this._eventTracker.AvDetection(new AvDetectionArgs { DetectionType = DetectionType.BehaviorBasedDetection, ThreatName = e.MalwareName, Trigger = string.Empty });
        }

        private bool IsStatusFetchAllowed()
        {
            // Strictly later than the deferral time; with the deferral at DateTime.MinValue, reads
            // are always allowed.
            return this._clock.UtcNow > this._nextPossibleFetchTime;
        }

        private void OnAntivirusUpdaterStatusChanged(object sender, EventArgs e)
        {
            // Nothing happens when updating stops; the deferral then simply runs out. Each update
            // notification pushes it 20 seconds past now again.
            if (this._antivirusUpdater.IsUpdating)
            {
                this._nextPossibleFetchTime = this._clock.UtcNow.Add(StatusFetchUpdateDelay);
                // The timer is stopped before starting so a repeated notification restarts the
                // 20-second wait rather than keeping an earlier one.
                if (this._statusBackoffTimer.IsRunning)
                {
                    this._statusBackoffTimer.Stop();
                }

                this._statusBackoffTimer.Start(StatusFetchUpdateDelay);
            }
        }

        private void OnMaliciousFileDownloadBlocked(object sender, InfoOnFileDetected e)
        {
            this.MaliciousFileDownloadBlocked?.Invoke(this, new MaliciousFileDownload(e.Url, e.DetectionName, e.ContentType, e.ProcessPath));

            this._eventTracker.AvDetection(new AvDetectionArgs
            {
                DetectionType = e.ContentType.StartsWith("application")
                    ? DetectionType.MaliciousDownloadBlocked
                    : DetectionType.UnsafeWebsiteBlocked,
                Domain = NetProtectionHelper.GetDomain(e.Url)
            });
        }

        private void OnMaliciousWebAccessBlocked(object sender, InfoOnWebContentCategoryMatch e)
        {
            string domain = NetProtectionHelper.GetDomain(e.Url);

            // The event receives the raw integer categories; only telemetry gets names.
            this.MaliciousWebAccessBlocked?.Invoke(
                this,
                new MaliciousWebAccess(domain, e.Categories, e.ProcessPath));

            List<string> categories = new List<string>();
            // Values not defined in MaliciousWebCategory are logged and dropped, so with one known
            // and one unknown value telemetry lists a single name.
            foreach (int item in e.Categories)
            {
                if (Enum.IsDefined(typeof(MaliciousWebCategory), item))
                {
                    categories.Add(((MaliciousWebCategory)item).ToString());
                }
                else
                {
                    this._logger.Error("Unknown web category blocked.");
                }
            }

            this._eventTracker.AvDetection(new AvDetectionArgs
            {
                DetectionType = DetectionType.UnsafeWebsiteBlocked,
                Domain = domain,
                Categories = categories.ToArray()
            });
        }

        private void OnInvalidCertificate(object sender, InfoOnInvalidCertificate e)
        {
            // The event carries domain, thumbprint and process path; telemetry records only the
            // certificate domain.
            this.InvalidCertificate?.Invoke(this, new InvalidCertificate(e.CertificateDomain, e.CertificateThumbprint, e.ProcessPath));
            this._eventTracker.AvDetection(new AvDetectionArgs
            {
                DetectionType = DetectionType.UnsafeConnectionBlocked,
                Domain = e.CertificateDomain
            });
        }

        private void CancelDeferredStatusFetch()
        {
            // Resetting to MinValue re-enables fetching at once; a running backoff timer is not
            // stopped and will still raise StatusChanged when it elapses.
            this._nextPossibleFetchTime = DateTime.MinValue;
        }

        private void OnStatusBackoffTimerElapsed(object sender, EventArgs eventArgs)
        {
            // Stopped on first elapse so the periodic timer acts as a one-shot delay until the
            // updater starts it again.
            this._statusBackoffTimer.Stop();
            this.StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnConnected(object sender, EventArgs e)
        {
            this.StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both how long status reads are deferred after an update notification and the backoff
        /// timer interval.
        /// </summary>
        private static readonly TimeSpan StatusFetchUpdateDelay = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Statuses that count a module as switched off for the overall status; Enabled,
        /// Undetermined and NotAvailable do not count.
        /// </summary>
        private static readonly List<AntivirusModuleStatus> NotEnabledModuleStates = new List<AntivirusModuleStatus>
        {
            AntivirusModuleStatus.Error,
            AntivirusModuleStatus.NotEnabled,
            AntivirusModuleStatus.Disabled,
        };

        private readonly ILogger _logger = LoggerFactory.GetLogger<EndpointProtectionModulesStatus>();

        private readonly IRealTimeProtectionApi _realTimeProtectionApi;
        private readonly INetProtectionApi _netProtectionApi;

        private readonly IProtectionModulesAvailability _protectionModulesAvailability;
        private readonly IAntivirusUpdater _antivirusUpdater;
        private readonly IClock _clock;
        private readonly IGlobalSettings _settings;
        private readonly IEventTracker _eventTracker;
        private readonly ISettingsServiceHost _settingsHost;
        private readonly IPeriodicTimer _statusBackoffTimer;

        /// <summary>
        /// Cached results returned while reads are deferred; the WebGuard and Ransomware caches
        /// start as NotAvailable, Guard's as Undetermined.
        /// </summary>
        private AntivirusModuleStatus _lastGuardStatus = AntivirusModuleStatus.Undetermined;
        private AntivirusModuleStatus _lastWebGuardStatus = AntivirusModuleStatus.NotAvailable;
        private AntivirusModuleStatus _lastRansomwareStatus = AntivirusModuleStatus.NotAvailable;

        /// <summary>
        /// MinValue means status reads are allowed from construction until the first updater
        /// notification.
        /// </summary>
        private DateTime _nextPossibleFetchTime = DateTime.MinValue;
    }
}
