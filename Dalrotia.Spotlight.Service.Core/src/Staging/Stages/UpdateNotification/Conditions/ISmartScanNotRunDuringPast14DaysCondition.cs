namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification.Conditions
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface ISmartScanNotRunDuringPast14DaysCondition : ICondition
    {
    }
}
