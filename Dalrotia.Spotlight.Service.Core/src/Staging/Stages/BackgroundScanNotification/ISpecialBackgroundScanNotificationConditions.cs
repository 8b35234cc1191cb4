using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface ISpecialBackgroundScanNotificationConditions : IEnumerable<ICondition>
    {
    }
}
