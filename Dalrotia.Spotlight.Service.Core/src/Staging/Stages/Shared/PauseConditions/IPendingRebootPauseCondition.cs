namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    /// <summary>
    /// A reason to pause a stage, registered under its own name.
    /// </summary>
    interface IPendingRebootPauseCondition : IPauseCondition
    {
    }
}
