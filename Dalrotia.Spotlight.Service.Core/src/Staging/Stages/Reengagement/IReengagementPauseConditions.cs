using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement
{
    /// <summary>
    /// The reasons that pause one stage.
    /// </summary>
    interface IReengagementPauseConditions : IEnumerable<IPauseCondition>
    {
    }
}
