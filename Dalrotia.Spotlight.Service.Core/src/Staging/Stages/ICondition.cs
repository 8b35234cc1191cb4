/*
 * A single condition that reports whether it is met.
 */
namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    interface ICondition
    {
        bool IsMet();
    }
}
