/*
 * Decides eligibility from the experiment list the provider returns. The user must be enrolled in
 * the engagement experiment and in none of the three other listed experiments. The list is fetched
 * once per call, so both checks read the same result.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Service.Core.Experiments;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions
{
    [Export(typeof(ISpotlightEngagementExperimentCondition))]
    internal sealed class SpotlightEngagementExperimentCondition : ISpotlightEngagementExperimentCondition
    {
        private readonly INcpExperimentsProvider _experimentsProvider;

        public SpotlightEngagementExperimentCondition(INcpExperimentsProvider experimentsProvider)
        {
            _experimentsProvider = experimentsProvider;
        }

        /// <summary>
        /// Requires the engagement experiment and excludes the three other campaign experiments, so
        /// users in those never get re-engaged here.
        /// </summary>
        public bool IsMet()
        {
            // Fetched once and reused, so the membership check and the exclusion check see one
            // snapshot rather than two separate provider calls.
            var experiments = _experimentsProvider.GetExperiments();
            // The && short-circuits: without the engagement experiment, the exclusion check never
            // runs.
            return experiments.Contains(Ids.SpotlightEs) &&
                   experiments.DoesNotContain(Ids.PaidAvProF2S, Ids.FreeAvProF2S, Ids.Isec2Spotlight);
        }

        /// <summary>
        /// Identifiers are matched as the exact strings below.
        /// </summary>
        private static class Ids
        {
            public const string SpotlightEs = "spotlightegmt";
            public const string PaidAvProF2S = "avpro2spotlight";
            public const string FreeAvProF2S = "freeav2spotlight";
            public const string Isec2Spotlight = "isec2spotlight";
        }
    }
}
