using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface IUpdateNotificationConditions : IEnumerable<ICondition>
    {
    }
}
