using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification
{
    /// <summary>
    /// The reasons that pause one stage.
    /// </summary>
    interface IUpdateNotificationPauseConditions : IEnumerable<IPauseCondition>
    {
    }
}
