using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate
{
    /// <summary>
    /// The reasons that pause one stage.
    /// </summary>
    interface IMigratedProUserActivationPauseConditions : IEnumerable<IPauseCondition>
    {
    }
}
