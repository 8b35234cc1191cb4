namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface ISoftwareUpdaterNeverStartedCondition : ICondition
    {
    }
}
