namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime
{
    /// <summary>
    /// How long one stage stays active.
    /// </summary>
    interface ITrialToYearlyLifetime : IStageLifetime
    {
    }
}
