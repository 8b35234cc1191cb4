/*
 * Base for per-stage URL parameter providers. GetParameters picks a set by the kind of state:
 * subclasses supply one set for running, one for paused and one for resumed after a pause, and the
 * last is built from the recorded pause reasons.
 */
using Dalrotia.Spotlight.Common.Interface.Staging;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    internal abstract class StageUrlParametersProviderBase : IStageUrlParametersProvider
    {
        public abstract string StageName { get; }

        protected abstract IEnumerable<UrlParameter> GetDefaultUrlParameters();
        protected abstract IEnumerable<UrlParameter> GetPauseUrlParameters();
        protected abstract IEnumerable<UrlParameter> GetAfterPauseUrlParameters(IEnumerable<PauseReason> pauseReason);

        public IEnumerable<UrlParameter> GetParameters(State state)
        {
            switch (state)
            {
                case State.Running _:
                    return GetDefaultUrlParameters();

                case State.Paused _:
                    return GetPauseUrlParameters();

                case State.Resumed resumed:
                    return GetAfterPauseUrlParameters(resumed.PauseReasons);

                // Inactive, Completing and any other state yield no parameters.
                default:
                    return Enumerable.Empty<UrlParameter>();
            }
        }
    }
}
