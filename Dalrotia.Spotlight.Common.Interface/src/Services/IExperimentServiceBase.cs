/*
 * Answers, as DefaultResponse<bool>, whether the caller belongs to the experiment named in
 * ExperimentArgs, and lists the experiments.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System.Diagnostics.CodeAnalysis;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IExperimentServiceBase
    {
        DefaultResponse<bool> IsParticipantOf(ExperimentArgs args);
        GetExperimentsResponse GetExperiments();
    }
}
