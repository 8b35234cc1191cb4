/*
 * Contract for experiment group info on plans page URLs. It decides per URL type whether to add
 * the info, and builds it as an optional string, either by default or from a given experiment
 * list.
 */
using Dalrotia.Acp.Resources;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.Url;
using DryIocAttributes;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IPlansPageExperimentGroupsInfoProvider
    {
        bool ShouldAddExperimentsGroupsInfo(UrlType urlType);
        Maybe<string> BuildExperimentGroupsInfo();
        Maybe<string> BuildExperimentGroupsInfo(IList<Experiment> experiments);
    }
}
