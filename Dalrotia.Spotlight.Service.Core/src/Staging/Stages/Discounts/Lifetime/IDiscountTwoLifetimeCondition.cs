namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface IDiscountTwoLifetimeCondition : ICondition
    {
    }
}
