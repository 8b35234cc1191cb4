using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface IDiscountTwoConditions : IEnumerable<ICondition>
    {
    }
}
