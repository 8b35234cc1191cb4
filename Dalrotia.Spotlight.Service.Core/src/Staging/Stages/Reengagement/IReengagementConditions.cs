using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface IReengagementConditions : IEnumerable<ICondition>
    {
    }
}
