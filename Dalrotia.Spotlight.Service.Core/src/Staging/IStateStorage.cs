/*
 * Extends cleanup and first-occurrence lookup with three more operations: persisting a stage's
 * state, reading the last stage name and listing a stage's pause reasons.
 */
using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IStateStorage : IStateStorageCleanup, IStoredStageInfoProvider
    {
        void Persist(string stageName, State state);
        Maybe<string> GetLastStageName();
        IEnumerable<PauseReason> GetPauseReasons(string stageName);
    }
}
