/*
 * Builds a comma-separated string of experiment "id.group" pairs for the plans pages, combining
 * the experiments reported by the experiment service with the currently active experiment. A
 * missing service, response or list is treated as an empty list. The active experiment is appended
 * last, and only when both its id and group are non-empty. With nothing to report the result is
 * None rather than an empty string.
 */
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IPlansPageExperimentGroupsInfoProvider))]
    public class PlansPageExperimentGroupsInfoProvider : IPlansPageExperimentGroupsInfoProvider
    {
        private readonly IExperimentServiceClient _experimentService;
        private readonly IActiveExperiment _experiment;
        private readonly IPageLookup _pageLookup;

        public PlansPageExperimentGroupsInfoProvider(IExperimentServiceClient experimentService, IActiveExperiment experiment, IPageLookup pageLookup)
        {
            _experimentService = experimentService;
            _experiment = experiment;
            _pageLookup = pageLookup;
        }

        /// <summary>
        /// The experiment groups go only to the plans pages.
        /// </summary>
        public bool ShouldAddExperimentsGroupsInfo(UrlType urlType) => _pageLookup.IsPlansUrlType(urlType);

        public Maybe<string> BuildExperimentGroupsInfo() =>
            BuildExperimentGroupsInfo(_experimentService?.GetExperiments()?.Experiments);

        public Maybe<string> BuildExperimentGroupsInfo(IList<Spotlight.Common.Interface.Response.Experiment> experiments)
        {
            string activeExperimentId = _experiment.Id;
            string activeExperimentGroup = _experiment.Group;
            var expInfo = experiments?.Select(e => $"{e.Id}.{e.Group}").ToList() ?? new List<string>();

            if (!string.IsNullOrEmpty(activeExperimentGroup) && !string.IsNullOrEmpty(activeExperimentId))
            {
                expInfo.Add($"{activeExperimentId}.{activeExperimentGroup}");
            }

            // Service entries 12/B and 7/A plus active experiment 3/C give "12.B,7.A,3.C";
            // duplicate pairs are kept as they are.
            return expInfo.Any()
                ? expInfo.Aggregate((a, b) => $"{a},{b}")
                : Maybe<string>.None;
        }
    }
}
