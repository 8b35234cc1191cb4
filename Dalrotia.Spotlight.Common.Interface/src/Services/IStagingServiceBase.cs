/*
 * Asks whether something may run under the conditions in StagingCanRunArgs, answered in a
 * StagingCanRunResponse.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IStagingServiceBase
    {
        StagingCanRunResponse CanRun(StagingCanRunArgs args);
    }
}
