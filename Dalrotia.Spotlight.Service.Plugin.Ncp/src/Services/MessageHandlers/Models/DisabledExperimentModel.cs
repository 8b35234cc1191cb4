/*
 * Experiment model for an experiment being switched off. ExperimentModel.Apply first runs
 * ApplyExperiment here, which sends a stop telemetry event and deletes the stored experiment
 * record, and then applies the feature and setting models passed in.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal class DisabledExperimentModel : ExperimentModel
    {
        private readonly string _id;
        private readonly string _group;

        private readonly ILogger _logger = LoggerFactory.GetLogger<DisabledExperimentModel>(Component.Ncp);

        public DisabledExperimentModel(string id, string group, IReadOnlyCollection<IFeatureModel> features, IReadOnlyCollection<ISettingModel> settings, IDatabaseService database, ITelemetry telemetry)
            : base(features, settings, database, telemetry)
        {
            _id = id.NotNullOrWhitespace();
            // The group is not guarded here, so it may be null or blank; the stop event then
            // leaves out its group property.
            _group = group;
        }

        protected override void ApplyExperiment()
        {
            _logger.Debug("Removing experiment {Id} group {Group}", _id, _group);

            Telemetry.CreateEvent("Spotlight NCP Experiment Stop")
                .WithProperty(new TelemetryEventProperty("Experiment ID", _id))
                .WithOptionalProperty(GetOptionalGroup().Select(group => new TelemetryEventProperty("Experiment Group", group)))
                .Send();

            // Removes every record in the shared NcpExperiments collection whose Id equals this
            // experiment's id.
            Database.Delete<Experiment>(DatabaseCollection, x => x.Id == _id);

            Maybe<string> GetOptionalGroup()
            {
                return string.IsNullOrWhiteSpace(_group) ? Maybe<string>.None : Maybe<string>.Some(_group);
            }
        }
    }
}
