/*
 * Exposes the antivirus app-status collection from the "launcher.proxy.antivirus" host at
 * "/app-statuses" as protection-module states, an overall status, update state and the last update
 * time. The base provider holds the fetched collection. Each getter reads it through GetResource,
 * which keeps only the section values of one model type. Any resource notification triggers a full
 * re-request, and the base Changed event is re-raised as StatusChanged. Module switches and update
 * starts go out as ACP requests through the same broker; SetStatus turns the switch callback into
 * a task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources;
using Dalrotia.Acp.Resources.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Licensing;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    public class AntivirusModulesStatus : CollectionResourceProvider<AvAppStatus>, IProtectionModulesStatus, IAntivirusUpdater
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusModulesStatus>(Component.ConnectServicesClient);
        private readonly IExtendedAcpMessageBroker _acpMessageBroker;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;

        /// <summary>
        /// Computed on each read from the cached app-state models, so it is false until a
        /// collection has been fetched.
        /// </summary>
        public bool IsUpdating => GetIsUpdating();

        /// <summary>
        /// No progress or result is tracked here: these always report none.
        /// </summary>
        public Maybe<int> UpdateProgress => Maybe.None;

        public UpdateResult LastUpdateResult => UpdateResult.None;

        public AntivirusModulesStatus(IExtendedAcpMessageBroker acpMessageBroker, IGlobalSettings settings, ILicenseFeatureProvider licenseFeatureProvider)
            : base("Cache.Antivirus.AppStatus",
                acpMessageBroker,
                settings,
                new ResourceLocation("launcher.proxy.antivirus", "/app-statuses"),
                new ResourceLocation("launcher.proxy.antivirus", "/app-statuses"))
        {
            _acpMessageBroker = acpMessageBroker;
            _licenseFeatureProvider = licenseFeatureProvider;

            // The handler is attached before Start, so a Changed raised from inside Start would
            // already reach StatusChanged listeners.
            Changed += (sender, args) => StatusChanged?.Invoke(this, EventArgs.Empty);

            Start();
        }

        public event EventHandler? StatusChanged;
        public event EventHandler<DetectionItem>? MalwareDetected;
        public event EventHandler? RebootNeeded;
        public event EventHandler? RescueMediumNeeded;
        public event EventHandler<BehaviorBasedDetectionItem>? MalwareBehaviorDetected;
        public event EventHandler<string>? DeniedDomainBlocked;
        public event EventHandler<InvalidCertificate>? InvalidCertificate;
        public event EventHandler<MaliciousFileDownload>? MaliciousFileDownloadBlocked;
        public event EventHandler<MaliciousWebAccess>? MaliciousWebAccessBlocked;

        public void Refresh() => RequestResource();
        /// <summary>
        /// Builds five entries from the first ModulesModel, or returns an empty list when nothing
        /// is cached. Four states are parsed from strings. RealTimeProtection comes only from the
        /// license: it is Enabled when PremiumAntivirus is present, otherwise Disabled.
        /// </summary>
        public List<ProtectionModule> GetStatus()
        {
            var modulesModels = GetResource<ModulesModel>();

            return modulesModels
                .Select(models => models.FirstOrNone())
                .Match(
                    modulesModel => new List<ProtectionModule>
                    {
                        new ProtectionModule(AntivirusModule.Av, StringToStatus(modulesModel.Guard)),
                        new ProtectionModule(AntivirusModule.MailGuard, StringToStatus(modulesModel.MailGuard)),
                        new ProtectionModule(AntivirusModule.WebGuard, StringToStatus(modulesModel.WebGuard)),
                        new ProtectionModule(AntivirusModule.Ransomware,StringToStatus(modulesModel.ExtendedRansomwareProtection)),
                        new ProtectionModule(AntivirusModule.RealTimeProtection, IsPaidAntivirus() ? AntivirusModuleStatus.Enabled : AntivirusModuleStatus.Disabled)
                    },
                    () => new List<ProtectionModule>());
        }

        /// <summary>
        /// Returns None while nothing is cached. Otherwise it casts the ActionId of the first
        /// AppStateModel to the enum, and First needs at least one such model in the list.
        /// </summary>
        public Maybe<AntivirusOverallStatus> GetOverallStatus()
        {
            var appStateModels = GetResource<AppStateModel>();

            return appStateModels.Select(
                appState => appState.Select(appStateModel => (AntivirusOverallStatus) appStateModel.ActionId)
                    .First());
        }

        /// <summary>
        /// Skips entries without LastUpdate and converts the first remaining value to UTC. It gives
        /// None when no entry has a date.
        /// </summary>
        public Maybe<DateTime> GetLastSuccessfulUpdateTimestamp()
        {
            var aboutModels = GetResource<AboutModel>();
            return aboutModels.Select(
                m => m.Select(l => l.LastUpdate.AsMaybe()).GetItemsWithValue().Select(date => date.ToUniversalTime())
                    .FirstOrNone());
        }

        /// <summary>
        /// Posts a user-triggered run-scheduler-job with action "0" to antivirus "/scheduler-jobs".
        /// The response callback does nothing, so true is returned whatever the outcome.
        /// </summary>
        public bool StartUpdate(bool forceUpdate = false)
        {
            var updateRequest = new Resource<RunSchedulerJob>
            {
                Id = "1",
                Type = "run-scheduler-job",
                Attributes = new RunSchedulerJob
                {
                    Action = "0",
                    UserTriggered = true
                }
            };

            var request = Request.Create("POST", "antivirus", "/scheduler-jobs", updateRequest);
            _acpMessageBroker.DispatchRequest(request, (response) => { });
            return true;
        }

        public void ReactOnBehaviorDetection(string detectionId, DetectionAction action)
        {
        }

        public void FixUpdateErrors()
        {
        }

        /// <summary>
        /// The task completes only when the broker invokes the response callback. For example, 200
        /// gives Success, 404 gives DoesNotExist, and any other code, such as 500, gives
        /// OtherError.
        /// </summary>
        Task<AntivirusModuleResult> IProtectionModulesStatus.SetStatus(AntivirusModule module, AntivirusModuleStatus status)
        {
            var result = new TaskCompletionSource<AntivirusModuleResult>();

            SetState(module, status, (response) =>
            {
                var statusResponse = AntivirusModuleResult.OtherError;
                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        statusResponse = AntivirusModuleResult.Success;
                        break;
                    case HttpStatusCode.NotFound:
                        statusResponse = AntivirusModuleResult.DoesNotExist;
                        break;
                }

                result.SetResult(statusResponse);
            });

            return result.Task;
        }

        /// <summary>
        /// Sends a PUT of a service-state body to "/service-status" on the module's own host. For
        /// example, WebGuard with Snoozed goes to "antivirus_webguard" with state "snoozed".
        /// Modules without a host mapping, and statuses other than Enabled or Snoozed, are sent
        /// with an empty host or state string.
        /// </summary>
        internal void SetState(AntivirusModule module, AntivirusModuleStatus status, ResponseHandler? responseHandler = null)
        {
            var statusRequest = new Resource<ServiceState>
            {
                Id = "1",
                Type = "service-state",
                Attributes = new ServiceState
                {
                    State = GetStatusValue(status)
                }
            };

            var moduleHost = GetModuleHost(module);

            _logger.Verbose("{Host}:/service-status payload: {Payload}", moduleHost, statusRequest);

            var request = Request.Create("PUT", moduleHost, "/service-status", statusRequest);

            _logger.Verbose("Dispatching Acp request async: {Request}", request);
            _acpMessageBroker.DispatchRequest(request, (response) =>
            {
                _logger.Verbose("Acp request response: {Response}", response);
                responseHandler?.Invoke(response);
            });
        }

        /// <summary>
        /// The notification's payload is not applied; the whole collection is fetched again
        /// instead.
        /// </summary>
        protected override void HandleResourceNotification(Notification<AvAppStatus> notification)
        {
            RequestResource();
        }

        private bool GetIsUpdating()
        {
            var appStateModels = GetResource<AppStateModel>();

            // This is an exact, case-sensitive match on "updating" against any app-state model.
            return appStateModels.Select(models => models.Any(m => m.Status == "updating")).ValueOr(false);
        }

        private AntivirusModuleStatus StringToStatus(string value)
        {
            // Parsing ignores case, so "enabled" and "Enabled" both match. An unknown string falls
            // back to the enum's default value.
            return Enum.TryParse(value, true, out AntivirusModuleStatus moduleStatus) ? moduleStatus : default(AntivirusModuleStatus);
        }

        private bool IsPaidAntivirus()
        {
            var isPaid = _licenseFeatureProvider.HasFeature(LicenseFeature.PremiumAntivirus);
            return isPaid;
        }

        private static string GetModuleHost(AntivirusModule module)
        {
            switch (module)
            {
                case AntivirusModule.Av:
                    return "antivirus";
                case AntivirusModule.MailGuard:
                    return "antivirus_mailguard";
                case AntivirusModule.WebGuard:
                    return "antivirus_webguard";
                default:
                    return string.Empty;
            }
        }

        private static string GetStatusValue(AntivirusModuleStatus status)
        {
            switch (status)
            {
                case AntivirusModuleStatus.Enabled:
                    return "enabled";
                case AntivirusModuleStatus.Snoozed:
                    return "snoozed";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Projects each resource's Attributes.SectionValue, where a null Attributes yields null,
        /// and OfType drops nulls and other section types. For example, in a list holding modules,
        /// app-state and about sections, GetResource&lt;AboutModel&gt;() keeps only the about
        /// models. None is returned while Resource has no value.
        /// </summary>
        private Maybe<IEnumerable<T>> GetResource<T>()
        {
            return Resource
                .Select(resourceList => resourceList
                    .Select(resource => (object)resource.Attributes?.SectionValue)
                    .OfType<T>());
        }

        /// <summary>
        /// Body of the scheduler-job request, serialized with the snake_case names "action" and
        /// "user_triggered".
        /// </summary>
        [DataContract]
        public class RunSchedulerJob
        {
            [DataMember(Name = "action")]
            public string? Action { get; set; }

            [DataMember(Name = "user_triggered")]
            public bool UserTriggered { get; set; }
        }
    }
}
