namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface IInstalledMoreThan30DaysAgoCondition : ICondition
    {
    }
}
