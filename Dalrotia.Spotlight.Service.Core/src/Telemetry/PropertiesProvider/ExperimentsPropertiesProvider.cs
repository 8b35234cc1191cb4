/*
 * Reports experiment membership as two telemetry properties: the list of experiment ids and the
 * matching "id.group" list. Both are built from the provider's experiments plus the active
 * experiment. The lists keep the same order, so entries at the same index describe the same
 * experiment.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    public class ExperimentsPropertiesProvider : IDynamicPropertiesProvider
    {
        private readonly Experiments.INcpExperimentsProvider _experimentsProvider;
        private readonly IActiveExperiment _experiment;

        public ExperimentsPropertiesProvider(Experiments.INcpExperimentsProvider experimentsProvider, IActiveExperiment experiment)
        {
            _experimentsProvider = experimentsProvider;
            _experiment = experiment;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            var result = new Dictionary<string, object>();

            var experimentIds = new List<string>();

            var experimentGroups = new List<string>();

            // Add experiments from provider
            foreach (var experiment in GetExperiments())
            {
                experimentIds.Add(experiment.Id);
                // Id "exp1" in group "B" becomes "exp1.B".
                experimentGroups.Add(experiment.Id + "." + experiment.Group);
            }

            // With no experiments, both keys are still present, each holding an empty list.
            result["ExperimentIds"] = experimentIds;
            result["ExperimentGroups"] = experimentGroups;

            return result;
        }

        private IEnumerable<Common.Interface.Response.Experiment> GetExperiments()
        {
            var experiments = _experimentsProvider.GetExperiments();
            var activeExperimentId = _experiment.Id;
            var activeExperimentGroup = _experiment.Group;

            // Add active experiment
            if (!string.IsNullOrEmpty(activeExperimentId) && !string.IsNullOrEmpty(activeExperimentGroup))
            {
                experiments.Add(new Common.Interface.Response.Experiment
                {
                    Id = activeExperimentId,
                    Group = activeExperimentGroup
                });
            }

            return experiments;
        }
    }
}
