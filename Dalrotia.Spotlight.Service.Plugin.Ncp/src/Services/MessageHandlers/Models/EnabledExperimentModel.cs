/*
 * Experiment model for an experiment being switched on. Its ApplyExperiment step sends a start
 * telemetry event with id and group. It then writes an Experiment record into the shared
 * collection, with the URL parameters carried as JSON in its payload, before the base class
 * applies features and settings.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal class EnabledExperimentModel : ExperimentModel
    {
        private readonly string _id;
        private readonly string _group;
        private readonly IReadOnlyCollection<IUrlParameterModel> _urlParameters;

        private readonly ILogger _logger = LoggerFactory.GetLogger<EnabledExperimentModel>(Component.Ncp);

        public EnabledExperimentModel(string id, string group, IReadOnlyCollection<IFeatureModel> features, IReadOnlyCollection<ISettingModel> settings, IReadOnlyCollection<IUrlParameterModel> urlParameters, IDatabaseService database, ITelemetry telemetry)
            : base(features, settings, database, telemetry)
        {
            _id = id.NotNullOrWhitespace();
            // Unlike the disabled model, a group is required here.
            _group = group.NotNullOrWhitespace();
            _urlParameters = urlParameters.NotNull();
        }

        protected override void ApplyExperiment()
        {
            _logger.Debug("Adding experiment {Id} group {Group}", _id, _group);

            Telemetry.CreateEvent("Spotlight NCP Experiment Start")
                .WithProperty(new TelemetryEventProperty("Experiment ID", _id))
                .WithProperty(new TelemetryEventProperty("Experiment Group", _group))
                .Send();
            
            // Runs after the telemetry event is sent, so a failing database write still leaves the
            // start event sent.
            Database.UpdateOrInsert(DatabaseCollection, ToDatabaseDto());
        }

        private Experiment ToDatabaseDto()
        {
            var payload = new JObject();
            // The payload is compact JSON: parameters (a, 1) and (b, 2) give
            // {"connect-web-params":{"a":"1","b":"2"}}, and no parameters give {}. Two parameters
            // with the same key make the JObject construction fail.
            if (_urlParameters.Any())
            {
                payload.Add(new JProperty("connect-web-params", new JObject(_urlParameters.Select(p => new JProperty(p.Key, p.Value)))));
            }

            return new Experiment
            {
                Id = _id,
                Group = _group,
                Payload = payload.ToString(Formatting.None),
            };
        }
    }
}
