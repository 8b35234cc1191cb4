/*
 * Declares experiment membership checks by experiment ID alone or by ID and group, plus a list of
 * experiments.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Service.Core.Experiments
{
    public interface INcpExperimentsProvider
    {
        bool IsParticipantOf(string experimentId);

        bool IsParticipantOf(string experimentId, string experimentGroup);

        List<Experiment> GetExperiments();
    }
}
