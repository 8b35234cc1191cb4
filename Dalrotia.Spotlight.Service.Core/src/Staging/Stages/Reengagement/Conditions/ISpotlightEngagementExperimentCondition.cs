namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface ISpotlightEngagementExperimentCondition : ICondition
    {
    }
}
