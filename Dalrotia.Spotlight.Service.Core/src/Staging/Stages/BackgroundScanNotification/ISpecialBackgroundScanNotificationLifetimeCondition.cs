namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification
{
    /// <summary>
    /// One requirement of a stage, registered under its own name.
    /// </summary>
    interface ISpecialBackgroundScanNotificationLifetimeCondition : ICondition
    {
    }
}
