/*
 * Supplies URL parameters for a given state of the stage named by StageName.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IStageUrlParametersProvider
    {
        string StageName { get; }
        IEnumerable<UrlParameter> GetParameters(State state);
    }
}
