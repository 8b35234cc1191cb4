namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification
{
    /// <summary>
    /// How long one stage stays active.
    /// </summary>
    interface ISpecialBackgroundScanNotificationLifetime : IStageLifetime
    {
    }
}
