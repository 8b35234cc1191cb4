namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    /// <summary>
    /// Decides whether a notification configuration is enabled.
    /// </summary>
    public interface IOnlyTrialLicenseCriteria : IEnableCriteria
    {
    }
}
