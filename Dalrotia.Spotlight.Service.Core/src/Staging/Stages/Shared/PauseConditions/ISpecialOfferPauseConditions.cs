using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    /// <summary>
    /// The reasons that pause one stage.
    /// </summary>
    interface ISpecialOfferPauseConditions : IEnumerable<IPauseCondition>
    {
    }
}
