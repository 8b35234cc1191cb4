using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface IMigratedProUserActivationConditions : IEnumerable<ICondition>
    {
    }
}
