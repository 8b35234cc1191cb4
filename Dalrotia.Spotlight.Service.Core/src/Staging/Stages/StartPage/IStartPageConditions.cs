using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface IStartPageConditions : IEnumerable<ICondition>
    {
    }
}
