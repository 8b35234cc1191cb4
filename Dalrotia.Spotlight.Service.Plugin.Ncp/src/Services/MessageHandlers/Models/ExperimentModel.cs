/*
 * Base for experiment models. Apply runs the subclass's experiment step, then every feature model,
 * then every setting model, in that fixed order. An exception in one step stops the steps after
 * it.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Core.Telemetry;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    internal abstract class ExperimentModel : IExperimentModel
    {
        /// <summary>
        /// Shared by both subclasses, so the enabled model's write and the disabled model's delete
        /// act on the same records.
        /// </summary>
        protected const string DatabaseCollection = "NcpExperiments";

        private readonly IReadOnlyCollection<IFeatureModel> _features;
        private readonly IReadOnlyCollection<ISettingModel> _settings;

        protected ITelemetry Telemetry { get; }
        protected IDatabaseService Database { get; }

        /// <summary>
        /// The feature and setting collections are held as given; the factory passes empty
        /// collections rather than null.
        /// </summary>
        protected ExperimentModel(IReadOnlyCollection<IFeatureModel> features, IReadOnlyCollection<ISettingModel> settings, IDatabaseService database, ITelemetry telemetry)
        {
            _features = features.NotNull();
            _settings = settings.NotNull();
            Telemetry = telemetry.NotNull();
            Database = database.NotNull();
        }

        public void Apply()
        {
            ApplyExperiment();
            ApplyFeatures();
            ApplySettings();
        }

        protected abstract void ApplyExperiment();

        private void ApplyFeatures()
        {
            _features.ForEach(f => f.Apply());
        }

        private void ApplySettings()
        {
            _settings.ForEach(s => s.Apply());
        }
    }
}
