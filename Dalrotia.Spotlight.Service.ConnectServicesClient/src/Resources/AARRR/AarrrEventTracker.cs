/*
 * Turns product analytics calls into AppEvent resources and posts them through the ACP message
 * broker to the launcher's /app-events path. These calls cover app and feature opens, feedback,
 * install, uninstall, heartbeats and in-product messages. Each public method builds or copies a
 * parameter dictionary and hands it to CreateEvent. CreateEvent checks the configuration's enabled
 * flag and adds default parameters plus every properties provider's values. It then attaches the
 * current experiments and the configuration token, and dispatches the request. Only Uninstall
 * blocks, waiting up to 60 seconds for the dispatch callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Dalrotia.Acp;
using Dalrotia.Acp.Common;
using Dalrotia.Acp.Extensions;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Acp;
using Dalrotia.Spotlight.Service.Core.Experiments;
using Dalrotia.Spotlight.Service.Core.Interface.Telemetry;
using Dalrotia.Spotlight.Service.Core.Language;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR
{
    [ExportEx(typeof(IAarrrEventTracker))]
    public class AarrrEventTracker: IAarrrEventTracker
    {
        private readonly IExtendedAcpMessageBroker _acpMessageBroker;
        private readonly IAarrrConfiguration _configuration;
        private readonly INcpExperimentsProvider _experimentsProvider;
        private readonly ILanguage _language;
        private readonly IReadOnlyCollection<IAarrrPropertiesProvider> _propertiesProviders;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AarrrEventTracker>();
        private readonly IDownloadSource _downloadSource;

        public AarrrEventTracker(
            IExtendedAcpMessageBroker acpMessageBroker,
            IAarrrConfiguration configuration,
            INcpExperimentsProvider experimentsProvider,
            IEnumerable<IAarrrPropertiesProvider> propertiesProviders,
            ILanguage language,
            IDownloadSource downloadSource)
        {
            _acpMessageBroker = acpMessageBroker;
            _configuration = configuration;
            _experimentsProvider = experimentsProvider;
            _language = language;
            _downloadSource = downloadSource;
            // The providers are materialized once here, so every event reuses the same provider
            // set.
            _propertiesProviders = propertiesProviders.ToArray();
        }

        public void AppOpen(string name, string source, string sourceVariant)
        {
            // A null, empty or whitespace source is reported as "user"; sourceVariant is passed
            // through even when null.
            var additionalParameters = new Dictionary<string, object>
            {
                {"source", string.IsNullOrWhiteSpace(source) ? "user" : source},
                {"source_variant", sourceVariant}
            };
            CreateEvent("AppOpen", name, additionalParameters);
        }

        public void FeatureOpen(string featureName)
        {
            CreateEvent("FeatureOpen", featureName);
        }

        public void FeatureOpen(string featureName, string source)
        {
            var additionalParameters = new Dictionary<string, object>
            {
                {"source", source}
            };
            CreateEvent("FeatureOpen", featureName, additionalParameters);
        }

        public void FeedbackOpen(string source, bool triggered)
        {
            var additionalParameters = new Dictionary<string, object>
            {
                {"source", source}
            };
            // Shares the "CustomerFeedback" event type with CustomerFeedback below, told apart by
            // the name: "PopUp" when triggered, "Open" otherwise, versus "General".
            CreateEvent("CustomerFeedback", triggered ? "PopUp" : "Open", additionalParameters);
        }

        public void CustomerFeedback(FeedbackSource source, bool triggered, int rating, string comments, bool complete)
        {
            // The rating goes out unchanged as "csat", and comments that are null or only
            // whitespace become an empty string.
            var additionalParameters = new Dictionary<string, object>
            {
                {"csat", rating},
                {"status", complete ? "completed" : "cancel"},
                {"method", triggered ? "automatic" : "user"},
                {"survey", source.ToString()},
                {"text", string.IsNullOrWhiteSpace(comments) ? string.Empty : comments}
            };
            CreateEvent("CustomerFeedback", "General", additionalParameters);
        }

        public void Install(string result, string gdId)
        {
            var additionalParameters = new Dictionary<string, object>
            {
                {"type", result}
            };
            // gd_id is included only when a non-empty id is given.
            if (!string.IsNullOrEmpty(gdId))
            {
                additionalParameters.Add("gd_id", gdId);
            }
            CreateEvent("Install", parameters: additionalParameters);
        }

        public void Uninstall(string result)
        {
            // When tracking is disabled, the callback fires at once with false, so the wait
            // returns immediately. When the broker never answers, Uninstall returns after 60
            // seconds anyway.
            var resetEvent = new ManualResetEvent(false);
            var additionalParameters = new Dictionary<string, object>
            {
                {"type", result}
            };
            CreateEvent("Uninstall", parameters: additionalParameters, eventDispatched: b => resetEvent.Set());
            resetEvent.WaitOne(TimeSpan.FromSeconds(60));
        }

        public void FeatureUsed(string featureName, string source, IReadOnlyDictionary<string, object> additionalProperties = null)
        {
            // The caller's dictionary is copied so that adding "source" and the defaults never
            // alters it. Dictionary.Add throws when the caller already supplied a "source" key.
            var properties =
                (additionalProperties == null
                    ? null
                    : additionalProperties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)) ??
                new Dictionary<string, object>();
            properties.Add("source", source);

            // Forwards to the overload below, so the event type is "FeatureUsed" with the source
            // added.
            FeatureUsed(featureName, properties);
        }

        public void FeatureScheduled(string featureName, IReadOnlyDictionary<string, object> additionalProperties = null)
        {
            var properties =
                (additionalProperties == null
                    ? null
                    : additionalProperties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)) ??
                new Dictionary<string, object>();

            CreateEvent("FeatureScheduled", featureName, properties);
        }

        public void FeatureUsed(string featureName, IReadOnlyDictionary<string, object> additionalProperties = null)
        {
            var properties =
                (additionalProperties == null
                    ? null
                    : additionalProperties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)) ??
                new Dictionary<string, object>();

            CreateEvent("FeatureUsed", featureName, properties);
        }

        /// <summary>
        /// Heartbeat events carry no name, only parameters.
        /// </summary>
        public void Heartbeat(IReadOnlyDictionary<string, object> additionalProperties)
        {
            var properties =
                (additionalProperties == null
                    ? null
                    : additionalProperties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)) ??
                new Dictionary<string, object>();

            CreateEvent("Heartbeat", parameters: properties);
        }

        public void InProductMessageClicked(string triggerName, IReadOnlyDictionary<string, object> additionalProperties)
        {
            var properties =
                (additionalProperties == null
                    ? null
                    : additionalProperties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)) ??
                new Dictionary<string, object>();

            CreateEvent("IPMClicked", triggerName, properties);
        }

        public void InProductMessageShown(string triggerName, IReadOnlyDictionary<string, object> additionalProperties)
        {
            var properties =
                (additionalProperties == null
                    ? null
                    : additionalProperties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)) ??
                new Dictionary<string, object>();

            CreateEvent("IPMShown", triggerName, properties);
        }

        /// <summary>
        /// Adds the defaults into the given dictionary, so a null one is replaced by a new
        /// dictionary. eventDispatched receives false when tracking is disabled, and true once any
        /// response arrives, whatever its status code.
        /// </summary>
        private void CreateEvent(
            string eventType,
            string eventName = null,
            IDictionary<string, object> parameters = null,
            Action<bool> eventDispatched = null)
        {
            // The flag is asked for on every event; the configuration itself caches the registry
            // lookup.
            var isEnabled = _configuration.IsEnabled;
            if (!isEnabled)
            {
                _logger.Debug("AARRR events disabled. Skipping event {EventType}", eventType);
                eventDispatched?.Invoke(false);
                return;
            }
            _logger.Verbose("Starting to dispatch app event {EventType}", eventType);

            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            AddDefaultParameters(parameters);

            _logger.Verbose("Successfully added properties to app event {EventType}", eventType);

            // Each event gets a fresh GUID as its resource id. Parameters and metadata are
            // serialized to JSON strings and wrapped, and Service and Token come from the
            // configuration.
            var messageResource = new Resource<AppEvent>
            {
                Type = typeof(AppEvent).GetAcpTypeName(),
                Id = Guid.NewGuid().ToString(),
                Attributes = new AppEvent
                {
                    EventType = eventType,
                    Name = eventName,
                    Service = _configuration.Service,
                    Parameters = new JsonObjectWrapper(JsonConvert.SerializeObject(parameters)),
                    Experiments = GetExperiments()
                },
                Meta = new JsonObjectWrapper(JsonConvert.SerializeObject(new AppEventMetaData
                {
                    Token = _configuration.Token
                }))
            };

            _logger.Debug("Dispatching app event {EventType}", eventType);
            var request = Request.Create("POST", "launcher", "/app-events", messageResource);
            // The response is only logged; a failing status code still counts as dispatched for
            // the callback.
            _acpMessageBroker.DispatchRequest(request, ResourceNotFoundStrategy.QueueUntilAvailable, response =>
            {
                _logger.Verbose("Dispatch app event {EventType} response: {StatusCode}", eventType, response.StatusCode);
                eventDispatched?.Invoke(true);
            });
        }

        private List<AppEvent.Experiment> GetExperiments()
        {
            return _experimentsProvider.GetExperiments().Select(item => new AppEvent.Experiment
            {
                Id = item.Id,
                Group = item.Group
            }).ToList();
        }

        /// <summary>
        /// Every value is inserted with Add, so a caller key such as "version", or the same key
        /// from two providers, makes Dictionary.Add throw.
        /// </summary>
        private void AddDefaultParameters(IDictionary<string, object> parameters)
        {
            parameters.Add("version", ProductDefinitions.Version);
            parameters.Add("language", _language.GetProductCulture().Name);
            parameters.Add("download_source", _downloadSource.Value);

            _propertiesProviders.SelectMany(provider => provider.GetProperties())
                .ForEach(property =>
                {
                    // The provider key "Bundle ID" becomes "bundle_id", and every other key is
                    // lower-cased, so "OS" is sent as "os".
                    parameters.Add(property.Key == "Bundle ID" ? "bundle_id" : property.Key.ToLower(), property.Value);
                });
        }
    }

    /// <summary>
    /// Serialized by Newtonsoft.Json into the event's Meta, where the DataMember name makes it
    /// {"token": ...}.
    /// </summary>
    [DataContract]
    public class AppEventMetaData
    {
        [DataMember(Name = "token")]
        public string Token { get; set; }
    }
}
