using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers
{
    /// <summary>
    /// The requirements of one stage, all of which must hold.
    /// </summary>
    interface IUpsellToAvProConditions : IEnumerable<ICondition>
    {
    }
}
