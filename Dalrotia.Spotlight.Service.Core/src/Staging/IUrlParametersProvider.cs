/*
 * Returns the URL parameters for a stage in a given state, wrapped in Maybe, so a stage may supply
 * none.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Staging;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IUrlParametersProvider
    {
        Maybe<IEnumerable<UrlParameter>> GetParameters(IStage stage, State state);
    }
}
